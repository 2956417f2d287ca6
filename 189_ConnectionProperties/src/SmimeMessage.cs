/*
 * Builds an S/MIME output stream by chaining readable stream wrappers around caller content,
 * driven by settings stored on the instance. Setters fill in signing, encryption, compression and
 * logging options. BuildMimeStream then wraps the input in a digest stream and, in a fixed order,
 * applies optional compression before signing, signing, compression after signing and encryption,
 * replacing mimeHeaders at each step so it describes the outermost layer. The digest stream made
 * there is kept in a field, so GetDigest returns null and SetStreamHeaders fails until
 * BuildMimeStream has run. LogTapStream is added at each stage when an enabled logger is set,
 * copying that stage's headers and every byte read to the logger under a stage suffix.
 */
using System;
using System.Globalization;

namespace ConnectionProperties
{
    /// <summary>
    /// Holds settings for one message. Each BuildMimeStream call overwrites encrypt, compress,
    /// sign, digestStream and mimeHeaders, so values read from those fields afterwards describe
    /// only the latest call.
    /// </summary>
    internal sealed class SmimeMessage : FtpSocketBase
    {
        private bool includeSignerCert = false;
        private bool compress = false;
        private bool signDetached = true;
        private bool encrypt = false;
        private bool paddingEnabled = false;
        private bool keepAttachments = true;
        private bool signerCertsIncluded = true;
        private bool includeCrl = false;
        private bool sign = false;
        private bool compressSigned = false;
        private bool includeAttributes = true;
        private bool decodeTransferEncoding = false;
        /// <summary>
        /// Goes only to the encrypting stream; the signing hash comes from the hashAlgorithm
        /// argument or from hashName instead.
        /// </summary>
        private string digestAlgorithm = "sha256";
        private string keyLabel = "";
        private string certPassword = "";
        /// <summary>
        /// Passed to both signing stream types; no member shown here changes it, and Reset leaves
        /// it as it is.
        /// </summary>
        private string contentTypeOid = "1.2.840.113549.1.7.1";
        private string signerSubject = "";
        private bool headersOnly = false;
        private string mimeHeaders = "";
        private string cipherAlgorithm = "";
        private int keyLength = 0;
        private string hashName = "";
        /// <summary>
        /// Recipient list for encryption; BuildMimeStream passes both the list and its Count, so it
        /// must be non-null whenever encryption is requested.
        /// </summary>
        private NodeList recipients = new NodeList();
        /// <summary>
        /// Slot 0 holds the signer certificate and slot 1 the secondary one; a slot can hold null
        /// when only slot 1 has been set.
        /// </summary>
        private NodeList certificates = new NodeList();
        /// <summary>
        /// These three values are passed unchanged into the signing and encrypting streams;
        /// legacySignature has no setter here and is read only as a nonzero flag.
        /// </summary>
        private int signingDigest = 0;
        private int encryptionType = 0;
        private int legacySignature = 0;
        /// <summary>
        /// Created by BuildMimeStream and replaced again when compression runs before signing; null
        /// until the first build.
        /// </summary>
        private MdnDigestStream digestStream = null;
        private ILogSink logger = null;

        internal SmimeMessage(object owner) : base(owner)
        {
        }

        /// <summary>
        /// Restores defaults for most options. decodeTransferEncoding, contentTypeOid,
        /// signerSubject, signingDigest, encryptionType and legacySignature keep their values.
        /// Recipients get a new list, so a list passed earlier to SetRecipients is not emptied,
        /// while the certificate list is cleared in place.
        /// </summary>
        public void Reset()
        {
            includeSignerCert = false;
            compress = false;
            signDetached = true;
            encrypt = false;
            paddingEnabled = false;
            keepAttachments = true;
            signerCertsIncluded = true;
            includeCrl = false;
            sign = false;
            compressSigned = false;
            includeAttributes = true;
            digestAlgorithm = "sha256";
            keyLabel = "";
            certPassword = "";
            headersOnly = false;
            mimeHeaders = "";
            cipherAlgorithm = "";
            keyLength = 0;
            hashName = "";
            recipients = new NodeList();
            certificates.Clear();
            digestStream = null;
            logger = null;
        }

        /// <summary>
        /// Returns null before any BuildMimeStream call; otherwise the digest comes from the latest
        /// digest stream, which after pre-sign compression is the one over the compressed entity.
        /// </summary>
        public byte[] GetDigest()
        {
            byte[] digest;

            if (digestStream == null)
            {
                digest = null;
            }
            else
            {
                digest = digestStream.GetDigestCopy();
            }

            return digest;
        }

        public NodeList GetRecipients()
        {
            NodeList result = recipients;

            return result;
        }

        /// <summary>
        /// Stores the caller's list reference, so later changes the caller makes to that list are
        /// seen at encryption time.
        /// </summary>
        public void SetRecipients(NodeList value)
        {
            recipients = value;
        }

        /// <summary>
        /// Returns slot 0, which is null if only SetSecondaryCertificate has been called, because
        /// that method pads slot 0 with null.
        /// </summary>
        public CertificateEntry GetCertificate()
        {
            CertificateEntry certificate = certificates.Count > 0 ? (CertificateEntry)certificates[0] : null;

            return certificate;
        }

        /// <summary>
        /// Null arguments are ignored. Example: on an empty list, two nulls are added and slot 1 is
        /// then set, leaving slot 0 null until SetSignerCertificate fills it.
        /// </summary>
        public void SetSecondaryCertificate(CertificateEntry certificate)
        {
            if (certificate != null)
            {
                while (certificates.Count < 2)
                {
                    certificates.Add(null);
                }

                certificates.SetItem(certificate, 1);
            }
        }

        /// <summary>
        /// Null arguments are ignored; on an empty list the certificate is appended, otherwise it
        /// overwrites slot 0 and keeps any secondary certificate in slot 1.
        /// </summary>
        public void SetSignerCertificate(CertificateEntry certificate)
        {
            if (certificate != null)
            {
                if (certificates.Count == 0)
                {
                    certificates.Add(certificate);
                }
                else
                {
                    certificates.SetItem(certificate, 0);
                }
            }
        }

        public void SetSigningDigest(int value)
        {
            signingDigest = value;
        }

        public void SetEncryptionType(int value)
        {
            encryptionType = value;
        }

        /// <summary>
        /// Maps the stored OID back to a name and adds the mode and key size for names starting
        /// with AES or RC2. Example: if the map gives "AES" and keyLength is 256, the result is
        /// "AESCBC256".
        /// </summary>
        public string GetCipherName()
        {
            string name = AlgorithmOidMap.GetName(cipherAlgorithm);

            if (StringUtil.IsNullOrEmpty(name) == false && (StringUtil.StartsWith(name, "AES") || StringUtil.StartsWith(name, "RC2")))
            {
                name += "CBC" + keyLength.ToString();
            }

            return name;
        }

        /// <summary>
        /// Accepts either a mode-and-size name or an OID, sets keyLength from it, and then stores
        /// the OID form. A null argument throws at ToUpper.
        /// </summary>
        public void SetCipherAlgorithm(string algorithm)
        {
            // Upper-casing first lets "aescbc256" match the upper-case names compared below.
            algorithm = algorithm.ToUpper(CultureInfo.InvariantCulture);
            cipherAlgorithm = StringUtil.Normalize(algorithm);

            // Each branch pairs a name with the OID string accepted for the same key size, so
            // either form gives the same keyLength. Example: "AESCBC192" and
            // "2.16.840.1.101.3.4.1.22" both give 192.
            if (cipherAlgorithm.Equals("RC2CBC40"))
            {
                keyLength = 40;
            }
            else
            {
                if (cipherAlgorithm.Equals("RC2CBC64"))
                {
                    keyLength = 64;
                }
                else
                {
                    if (cipherAlgorithm.Equals("RC2CBC128") ||
                            cipherAlgorithm.Equals("1.2.840.113549.3.2"))
                    {
                        keyLength = 128;
                    }
                    else
                    {
                        if (cipherAlgorithm.Equals("AESCBC128") ||
                                cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.2"))
                        {
                            keyLength = 128;
                        }
                        else
                        {
                            if (cipherAlgorithm.Equals("AESCBC192") ||
                                    cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.22"))
                            {
                                keyLength = 192;
                            }
                            else
                            {
                                if (cipherAlgorithm.Equals("AESCBC256") ||
                                        cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                                {
                                    keyLength = 256;
                                }
                                else
                                {
                                    // A bare "AESGCM" without a size is treated like AESGCM128.
                                    if (cipherAlgorithm.Equals("AESGCM") ||
                                            cipherAlgorithm.Equals("AESGCM128") ||
                                            cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.6"))
                                    {
                                        keyLength = 128;
                                    }
                                    else
                                    {
                                        if (cipherAlgorithm.Equals("AESGCM192") ||
                                                cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.26"))
                                        {
                                            keyLength = 192;
                                        }
                                        else
                                        {
                                            if (cipherAlgorithm.Equals("AESGCM256") ||
                                                    cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.46"))
                                            {
                                                keyLength = 256;
                                            }
                                            else
                                            {
                                                // Names without a size, such as a bare "AES", and
                                                // unknown inputs leave keyLength at 0 here; only the
                                                // two OIDs checked after mapping get a default.
                                                keyLength = 0;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // From here on cipherAlgorithm holds the mapped form, which later comparisons in
            // BuildMimeStream rely on.
            cipherAlgorithm = AlgorithmOidMap.GetOid(cipherAlgorithm);

            // If mapping turned a name without a size into one of the two OIDs paired above with
            // RC2CBC128 or AESCBC128, the key length defaults to 128. Other sizeless names keep 0.
            if ((cipherAlgorithm.Equals("1.2.840.113549.3.2") || cipherAlgorithm.Equals("2.16.840.1.101.3.4.1.2")) &&
                    keyLength == 0)
            {
                keyLength = 128;
            }
        }

        public bool IsPaddingEnabled()
        {
            bool result = paddingEnabled;

            return result;
        }

        public void SetPadding(bool value)
        {
            paddingEnabled = value;
        }

        public void SetDecodeTransferEncoding(bool value)
        {
            decodeTransferEncoding = value;
        }

        public void SetDigestAlgorithm(string value)
        {
            digestAlgorithm = value;
        }

        public void SetKeyLabel(string value)
        {
            keyLabel = value;
        }

        public void SetCertPassword(string value)
        {
            certPassword = value;
        }

        public void SetIncludeSignerCert(bool value)
        {
            includeSignerCert = value;
        }

        public void SetSignDetached(bool value)
        {
            signDetached = value;
        }

        public void SetKeepAttachments(bool value)
        {
            keepAttachments = value;
        }

        public void SetSignerCertsIncluded(bool value)
        {
            signerCertsIncluded = value;
        }

        public void SetIncludeCrl(bool value)
        {
            includeCrl = value;
        }

        public void SetHashName(string value)
        {
            hashName = value;
        }

        /// <summary>
        /// Forwards to the current digest stream, so it must be called after BuildMimeStream;
        /// before that digestStream is null and the call throws.
        /// </summary>
        public void SetStreamHeaders(string first, string second, string third, string fourth)
        {
            digestStream.SetMdnParameters(first, second, third, fourth);
        }

        public string GetMimeHeaders()
        {
            string result = mimeHeaders;

            return result;
        }

        public bool IsCompressedSigned()
        {
            bool result = compressSigned;

            return result;
        }

        public void SetCompressSigned(bool value)
        {
            compressSigned = value;
        }

        public void SetLogger(ILogSink value)
        {
            logger = value;
        }

        /// <summary>
        /// True only when a logger is set and reports itself enabled; BuildMimeStream uses this to
        /// decide whether to add LogTapStream wrappers.
        /// </summary>
        public bool HasLogger()
        {
            bool result = logger != null && logger.IsEnabled();

            return result;
        }

        public bool IsAttributesIncluded()
        {
            bool result = includeAttributes;

            return result;
        }

        public void SetIncludeAttributes(bool value)
        {
            includeAttributes = value;
        }

        public void SetHeadersOnly(bool value)
        {
            headersOnly = value;
        }

        public bool IsHeadersOnly()
        {
            bool result = headersOnly;

            return result;
        }

        public void SetSignerSubject(string value)
        {
            signerSubject = value;
        }

        /// <summary>
        /// Returns the outermost wrapper; nothing is read until the caller reads it. Each layer
        /// receives the headers describing the layer inside it. A hashAlgorithm of 0 means the hash
        /// is taken from hashName. base64Encode is applied only to the outermost transfer layer, as
        /// worked out in each stage below.
        /// </summary>
        public ByteStream BuildMimeStream(ByteStream input, bool doEncrypt, bool doCompress, bool doSign, string headers, bool base64Encode, int hashAlgorithm)
        {
            if (StringUtil.IsNullOrEmpty(headers) == false)
            {
                Log(logger, 2, "Input headers: " + headers);
            }

            bool useBase64 = base64Encode;
            encrypt = doEncrypt;
            compress = doCompress;
            sign = doSign;

            // With signing on and no hash id given, hashName must name a known hash or
            // GetHashAlgorithmId throws; the default empty hashName throws.
            if (doSign && hashAlgorithm == 0)
            {
                hashAlgorithm = GetHashAlgorithmId(hashName);
            }

            // This tap logs the raw input together with the caller's headers under the ".input"
            // suffix.
            if (HasLogger())
            {
                input = new LogTapStream(input, logger, ".input", headers);
            }

            // The header search is case-insensitive but needs the exact text with one space after
            // the colon. headers must be non-null when this option is on, or ToLower throws.
            if (decodeTransferEncoding)
            {
                if (headers.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64"))
                {
                    input = new Base64EncodeStream(input);
                }
                else
                {
                    if (headers.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable"))
                    {
                        input = new QuotedPrintableEncodeStream(input);
                    }
                }
            }

            // Every later stage reads through this digest stream or wraps it. mimeHeaders is
            // cleared so the first stage starts with no outer headers.
            digestStream = new MdnDigestStream(input, headers, hashAlgorithm);
            ByteStream output = digestStream;
            mimeHeaders = "";

            // Compression before signing. Base64 is used here only if no signing or encryption
            // layer will wrap this one. Example: base64Encode true with doSign true gives binary.
            if (doCompress && compressSigned)
            {
                Log(logger, 2, "Compression enabled");
                Log(logger, 1, "Beginning compression");
                output = new CompressStream(output, mimeHeaders, logger);
                useBase64 = base64Encode && doSign == false && doEncrypt == false;
                mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=" + "compressed-data; name=\"smime.p7z\"\r\n";
                mimeHeaders += "Content-Disposition: attachment; filename=" +
                     "smime.p7z\r\n";
                mimeHeaders += "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";

                if (useBase64)
                {
                    output = new Base64EncodeStream(output);
                }

                if (HasLogger())
                {
                    output = new LogTapStream(output, logger, ".compress", mimeHeaders);
                }

                // The signing stage below reads digestStream, so after this reassignment it signs
                // the compressed entity, and GetDigest reports the digest of the compressed form.
                digestStream = new MdnDigestStream(output, mimeHeaders, hashAlgorithm);
            }

            if (doSign)
            {
                string micAlgorithm = GetMicAlgorithmName(hashAlgorithm);
                // The signed layer is base64 only if it stays outermost: no encryption follows and
                // no compression is applied after signing. Example: doCompress true with
                // compressSigned false gives binary.
                useBase64 = base64Encode && doEncrypt == false && (!doCompress || compressSigned);
                Log(logger, 1, "Beginning signing");

                // The detached form builds multipart/signed with a generated boundary and a micalg
                // taken from the hash id. useBase64 is not applied in this branch.
                if (signDetached)
                {
                    Log(logger, 2, "Signature detached");
                    string boundary = GenerateBoundary();
                    Log(logger, 2, "Generated boundary: " + boundary);
                    output = new MultipartSignedStream(digestStream, boundary, includeSignerCert, keepAttachments, signerCertsIncluded, includeCrl, hashAlgorithm, certificates, includeAttributes, headersOnly, signingDigest);
                    ((MultipartSignedStream)output).SetContentTypeOid(contentTypeOid);
                    ((MultipartSignedStream)output).SetLegacySignature(legacySignature != 0);
                    ((MultipartSignedStream)output).SetSignerSubject(signerSubject);
                    mimeHeaders = "MIME-Version: 1.0\r\n";
                    mimeHeaders += "Content-Type: multipart/signed; " +
                         "protocol=\"application/pkcs7-signature\"; " +
                         "micalg=" + micAlgorithm + "; boundary=\"" + boundary + "\"\r\n\r\n";
                }
                else
                {
                    Log(logger, 2, "Signature non-detached");
                    // The non-detached form produces a single signed-data body; unlike the
                    // detached branch, it takes the logger but not the signer subject, legacy flag
                    // or includeSignerCert.
                    output = new CmsSigningStream(digestStream, keepAttachments, signerCertsIncluded, includeCrl, hashAlgorithm, certificates, includeAttributes, headersOnly, signingDigest, contentTypeOid, logger);

                    mimeHeaders = "Mime-Version: 1.0\r\n";
                    mimeHeaders += "Content-Type: application/pkcs7-mime; " +
                         "smime-type=signed-data; " + "name=\"smime.p7m\"\r\n";

                    if (useBase64)
                    {
                        mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
                    }

                    mimeHeaders += "Content-Disposition: attachment; " +
                         "filename=\"smime.p7m\"\r\n\r\n";

                    if (useBase64)
                    {
                        output = new Base64EncodeStream(output);
                    }
                }

                // This tap logs the signed layer and its headers under the ".sign" suffix.
                if (HasLogger())
                {
                    output = new LogTapStream(output, logger, ".sign", mimeHeaders);
                }
            }

            // Compression after signing wraps whatever was built so far, signed or not, and passes
            // the current mimeHeaders in as the inner entity's headers.
            if (doCompress && !compressSigned)
            {
                Log(logger, 2, "Compression enabled");
                Log(logger, 1, "Beginning compression");
                output = new CompressStream(output, mimeHeaders, logger);
                useBase64 = base64Encode && doEncrypt == false;
                mimeHeaders = "Content-Type: application/pkcs7-mime; smime-type=" + "compressed-data; name=\"smime.p7z\"\r\n";
                mimeHeaders += "Content-Disposition: attachment; filename=" +
                     "smime.p7z\r\n";
                mimeHeaders += "Content-Transfer-Encoding: " + (useBase64 ? "base64" : "binary") + "\r\n\r\n";

                if (useBase64)
                {
                    output = new Base64EncodeStream(output);
                }

                if (HasLogger())
                {
                    output = new LogTapStream(output, logger, ".compress", mimeHeaders);
                }
            }

            // Encryption is always the outermost layer, so base64Encode is used as given. Example:
            // base64Encode, doSign and doEncrypt all true give base64 only here.
            if (doEncrypt)
            {
                Log(logger, 1, "Beginning encryption");
                output = new CmsEncryptingStream(output, mimeHeaders, recipients, recipients.Count, cipherAlgorithm, keyLength, paddingEnabled, digestAlgorithm, keyLabel, certPassword, encryptionType, logger);

                mimeHeaders = "Mime-Version: 1.0\r\n";
                mimeHeaders += "Content-Type: application/pkcs7-mime; smime-type=" + "enveloped-data; name=\"smime.p7m\"\r\n";

                if (base64Encode)
                {
                    mimeHeaders += "Content-Transfer-Encoding: base64\r\n";
                }

                mimeHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n";

                // For the three OIDs paired above with the AESGCM names, the content type is
                // changed to authEnveloped-data.
                if (cipherAlgorithm == "2.16.840.1.101.3.4.1.6" ||
                        cipherAlgorithm == "2.16.840.1.101.3.4.1.26" ||
                        cipherAlgorithm == "2.16.840.1.101.3.4.1.46")
                {
                    mimeHeaders = mimeHeaders.Replace("smime-type=enveloped-data", "smime-type=" + "authEnveloped-data");
                }

                if (base64Encode)
                {
                    output = new Base64EncodeStream(output);
                }

                if (HasLogger())
                {
                    output = new LogTapStream(output, logger, ".encrypt", mimeHeaders);
                }
            }

            ByteStream result = output;

            return result;
        }

        /// <summary>
        /// Names are compared case-insensitively and OIDs exactly. Ids: sha1 1, md5 2, sha-224 3,
        /// sha-256 4, sha-384 5, sha-512 6. Example: "SHA-256" gives 4, while "sha256" without a
        /// hyphen matches nothing and throws.
        /// </summary>
        private static int GetHashAlgorithmId(string name)
        {
            int id = 0;

            if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha1") ||
                    name.ToLower(CultureInfo.InvariantCulture).Equals("sha-1") ||
                    name.Equals("1.3.14.3.2.26"))
            {
                id = 1;
            }
            else
            {
                if (name.ToLower(CultureInfo.InvariantCulture).Equals("md5") ||
                        name.Equals("1.2.840.113549.2.5"))
                {
                    id = 2;
                }
                else
                {
                    if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-256") ||
                            name.Equals("2.16.840.1.101.3.4.2.1"))
                    {
                        id = 4;
                    }
                    else
                    {
                        if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-384") ||
                                name.Equals("2.16.840.1.101.3.4.2.2"))
                        {
                            id = 5;
                        }
                        else
                        {
                            if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-512") ||
                                    name.Equals("2.16.840.1.101.3.4.2.3"))
                            {
                                id = 6;
                            }
                            else
                            {
                                if (name.ToLower(CultureInfo.InvariantCulture).Equals("sha-224") ||
                                        name.Equals("2.16.840.1.101.3.4.2.4"))
                                {
                                    id = 3;
                                }
                                else
                                {
                                    // Raised for any other value, including an empty string; a
                                    // null name throws earlier, at ToLower.
                                    throw new EdiException(10194, "Unrecognized hash algorithm.");
                                }
                            }
                        }
                    }
                }
            }

            int result = id;

            return result;
        }

        /// <summary>
        /// Reverses GetHashAlgorithmId for the micalg parameter; ids outside 1 to 6 give an empty
        /// string.
        /// </summary>
        private static string GetMicAlgorithmName(int id)
        {
            string name = "";

            if (id == 1)
            {
                name = "sha1";
            }
            else
            {
                if (id == 2)
                {
                    name = "md5";
                }
                else
                {
                    if (id == 4)
                    {
                        name = "sha-256";
                    }
                    else
                    {
                        if (id == 5)
                        {
                            name = "sha-384";
                        }
                        else
                        {
                            if (id == 6)
                            {
                                name = "sha-512";
                            }
                            else
                            {
                                if (id == 3)
                                {
                                    name = "sha-224";
                                }
                            }
                        }
                    }
                }
            }

            string result = name;

            return result;
        }

        /// <summary>
        /// The boundary depends only on this instance's hash code, turned into bytes, passed
        /// through the writer and hex-encoded after the "boundary" prefix.
        /// </summary>
        private string GenerateBoundary()
        {
            byte[] seed = StringUtil.IntToBytes(GetHashCode());
            EnvelopeWriter writer = new EnvelopeWriter(null, new object());
            writer.Write(seed);

            // An EdiException from either step is ignored, and whatever bytes the writer holds at
            // that point are still used.
            try
            {
                writer.SetMode(1);
                writer.Encode(2);
            }
            catch (EdiException)
            {
            }

            string boundary = "boundary" + StringUtil.ToHex(writer.ToArray());

            return boundary;
        }

        /// <summary>
        /// A message is written only when its level does not exceed the sink's level. Example: with
        /// sink level 1, the level 1 "Beginning ..." messages are logged and the level 2 details
        /// are dropped. Every message is tagged "INFO".
        /// </summary>
        private static void Log(ILogSink sink, int level, string message)
        {
            if (sink != null && sink.GetLevel() >= level && sink.IsEnabled())
            {
                sink.Log(level, message, "INFO");
            }
        }
    }

    /// <summary>
    /// Passes every read through to the wrapped stream unchanged and also copies the headers and
    /// each chunk of data to the logger under a suffix that names the stage.
    /// </summary>
    internal sealed class LogTapStream : ByteStream
    {
        private string suffix = "";
        private ILogSink logger = null;
        private ByteStream inner = null;

        /// <summary>
        /// The headers are written once, at construction, before any data; a null name becomes an
        /// empty suffix.
        /// </summary>
        public LogTapStream(ByteStream source, ILogSink sink, string name, string headers)
        {
            inner = source;
            logger = sink;

            if (name == null)
            {
                name = "";
            }

            suffix = name;
            LogHeaders(headers);
        }

        public override int Available()
        {
            int count = inner.Available();

            return count;
        }

        /// <summary>
        /// Only real bytes are logged; end of stream (-1) is passed through without logging.
        /// </summary>
        public override int ReadByte()
        {
            int value = inner.ReadByte();

            if (value != -1)
            {
                byte[] buffer = { (byte)(value & 0xFF) };
                LogData(buffer, 0, 1);
            }

            int result = value;

            return result;
        }

        /// <summary>
        /// Only the bytes the inner stream actually filled, from offset for the returned count, are
        /// logged; zero or negative counts log nothing.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            count = inner.Read(buffer, offset, count);

            if (count > 0)
            {
                LogData(buffer, offset, count);
            }

            int result = count;

            return result;
        }

        public override void Close()
        {
            inner.Close();
        }

        /// <summary>
        /// Headers are written as ASCII and made to end with a blank line so they stand apart from
        /// the data that follows. Null or empty headers write nothing.
        /// </summary>
        private void LogHeaders(string headers)
        {
            string text = headers;

            if (logger != null && logger.IsEnabled())
            {
                if (text == null || text.Length == 0)
                {
                    return;
                }

                // Example: "A: b" gets "\r\n\r\n" added, "A: b\r\n" gets one "\r\n" added, and
                // text already ending in a blank line stays as it is.
                if (!text.EndsWith("\r\n\r\n", StringComparison.Ordinal))
                {
                    if (text.EndsWith("\r\n", StringComparison.Ordinal))
                    {
                        text += "\r\n";
                    }
                    else
                    {
                        text += "\r\n\r\n";
                    }
                }

                byte[] bytes = StringUtil.GetAsciiBytes(text);
                logger.WriteData(suffix, bytes, 0, bytes.Length);
            }
        }

        private void LogData(byte[] buffer, int offset, int count)
        {
            if (logger != null && logger.IsEnabled())
            {
                logger.WriteData(suffix, buffer, offset, count);
            }
        }
    }
}
