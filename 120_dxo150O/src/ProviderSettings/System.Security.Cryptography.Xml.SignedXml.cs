/*
 * Verifies a CMS/PKCS#7 signed message that arrives in chunks. The message is either an S/MIME
 * multipart with a detached signature or a single signed blob, which may be PEM or Base64 encoded.
 * ProcessChunk takes the bytes. Multipart input is split at the MIME boundary into signed content,
 * which is hashed and passed to the data sink, and a signature part, which is kept. Other input
 * goes to a ContentInfoParser, which calls AppendContent back with any embedded content. Running
 * hashes, buffers and parse state persist across calls, so FinishVerification must run once after
 * the last chunk to flush, finalize the digests and check the signer; VerifyMessage instead checks
 * a whole signature in one call.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace ProviderSettings {
    /// <summary>
    /// The class is the parser's content consumer: the ContentInfoParser built in the constructor
    /// calls AppendContent on it with the encapsulated content it meets.
    /// </summary>
    internal sealed class CmsVerifyingStream : IContentConsumer {
        /// <summary>
        /// Receives the signed content as it is hashed. Its xb calls carry a boolean that is true
        /// when the piece ends the content, that is at the closing boundary or when buffered
        /// embedded content is flushed at finish.
        /// </summary>
        private IDataSink dataSink = null;
        private ContentInfoParser parser = null;
        /// <summary>
        /// Holds bytes already handed to the parser that it has not consumed yet. They are put in
        /// front of the next chunk, so a structure split across chunks is parsed whole.
        /// </summary>
        private byte[] pendingInput = new byte[0];
        private byte[] contentDigest = new byte[0];
        private byte[] detachedSignature = new byte[0];
        /// <summary>
        /// The MIME boundary as bytes, with its leading "--". It stays empty unless the content
        /// type names a boundary, and a non-empty value switches ProcessChunk to the multipart
        /// path.
        /// </summary>
        private byte[] boundary = new byte[0];
        private SignerCertificate signerCertificate = null;
        private CertificateList signerCertificates = null;
        private CertificateList messageCertificates = null;
        /// <summary>
        /// These are the running digests of the signed content. A null field is a hash the
        /// constructor did not create, and its final digest is passed on as null.
        /// </summary>
        private HashAlgorithm md5Hash = null;
        private HashAlgorithm sha1Hash = null;
        private HashAlgorithm sha256Hash = null;
        private HashAlgorithm sha384Hash = null;
        private HashAlgorithm sha512Hash = null;
        private HashAlgorithm sha224Hash = null;
        private ByteBuffer mimeBuffer = new ByteBuffer();
        /// <summary>
        /// mimeBuffer holds multipart bytes that are not yet classified. State 0 seeks the first
        /// boundary and state 1 the end of the content part's headers. State 2 seeks the closing
        /// boundary of the content part and state 3 the end of the signature part's headers. State
        /// 4 seeks the boundary after the signature, and state 5 means the signature has been
        /// captured.
        /// </summary>
        private int mimeState = 0;
        /// <summary>
        /// Holds the message certificates that follow the signer's own certificate in the message's
        /// list. VerifySigner fills it and uses it as the chain for validation.
        /// </summary>
        private CertificateList matchedCertificates = new CertificateList();
        /// <summary>
        /// Base64 sniffing runs only on the first chunk that is not multipart; after that this
        /// stays false.
        /// </summary>
        private bool detectBase64 = true;
        private Base64Decoder base64Decoder = null;
        private PemDecoder pemDecoder = new PemDecoder();
        private int contentLength = 0;
        /// <summary>
        /// Embedded content from AppendContent collects here until it would reach 65536 bytes;
        /// contentLength counts the bytes held.
        /// </summary>
        private byte[] contentBuffer = new byte[65536];
        private string digestAlgorithm = "";
        private string smimeCapabilities = "";
        private string signingTime = "";
        private bool normalizeLineEndings = false;
        private bool requireRsaPss = false;
        private bool tryEachSigner = false;
        private bool validateChain = false;
        private string hashAlgorithmName = "";
        private IVerificationCallback callback = null;
        private CompressionStreamBase detachedContent = null;
        private ILogger logger = null;

        /// <summary>
        /// Same as the five-argument constructor with ignoreMicalg false, so a micalg parameter in
        /// the content type chooses the single hash to compute.
        /// </summary>
        internal CmsVerifyingStream(IVerificationCallback verificationCallback, IDataSink sink, CertificateList certificates, string contentType)
            : this(verificationCallback, sink, certificates, contentType, false) {
        }

        /// <summary>
        /// Reads micalg and boundary from the content type to choose the mode and the hashes to
        /// run. A recognised micalg creates only that hash, so a signer that used another algorithm
        /// later finds a null digest. Ignoring micalg, or giving none the code recognises, creates
        /// every hash, so any supported signer algorithm can be checked.
        /// </summary>
        internal CmsVerifyingStream(IVerificationCallback verificationCallback, IDataSink sink, CertificateList certificates, string contentType, bool ignoreMicalg) {
            callback = verificationCallback;
            dataSink = sink;
            signerCertificates = certificates;
            parser = new ContentInfoParser((IContentConsumer)this);
            try {
                // ParseContentType writes its results into element 0 of these one-element arrays.
                string[] micalg = new string[] { "" };
                string[] boundaryValue = new string[] { "" };
                ParseContentType(contentType, micalg, boundaryValue);
                if (boundaryValue[0] != null && boundaryValue[0].Length > 0) {
                    // In the body the boundary line is the parameter value with "--" in front; a
                    // boundary of abc splits the body at --abc.
                    boundary = ByteEncoding.Xh("--" + boundaryValue[0]);
                    Log(logger, 1, "VERIFY", "Input message boundary: " + boundaryValue[0]);
                }
                if (ignoreMicalg) {
                    micalg[0] = "";
                }
                // Each algorithm is matched under both its dashed and its undashed spelling.
                if (ByteEncoding.vh(micalg[0], "sha1") || ByteEncoding.vh(micalg[0], "sha-1")) {
                    sha1Hash = HashFactory.t("sha1");
                } else if (ByteEncoding.vh(micalg[0], "md5")) {
                    md5Hash = HashFactory.t("md5");
                } else if (ByteEncoding.vh(micalg[0], "sha-256") || ByteEncoding.vh(micalg[0], "sha256")) {
                    sha256Hash = HashFactory.t("sha-256");
                } else if (ByteEncoding.vh(micalg[0], "sha-384") || ByteEncoding.vh(micalg[0], "sha384")) {
                    sha384Hash = HashFactory.t("sha-384");
                } else if (ByteEncoding.vh(micalg[0], "sha-512") || ByteEncoding.vh(micalg[0], "sha512")) {
                    sha512Hash = HashFactory.t("sha-512");
                } else if (ByteEncoding.vh(micalg[0], "sha-224") || ByteEncoding.vh(micalg[0], "sha224")) {
                    sha224Hash = HashFactory.t("sha-224");
                } else {
                    // No recognised micalg, so every hash is computed. Failures to create MD5 or
                    // SHA-224 are swallowed and verification goes on with the others. The
                    // remaining hashes must be created or the constructor fails.
                    sha1Hash = HashFactory.t("sha1");
                    try {
                        md5Hash = HashFactory.t("md5");
                    } catch (Exception) {
                    }
                    sha256Hash = HashFactory.t("sha-256");
                    sha384Hash = HashFactory.t("sha-384");
                    sha512Hash = HashFactory.t("sha-512");
                    try {
                        sha224Hash = HashFactory.t("sha-224");
                    } catch (Exception) {
                    }
                }
            } catch (CryptographicException ex) {
                // A failure to create a hash surfaces as CmsException code 10220.
                throw new CmsException(10220, ex.Message);
            }
        }

        /// <summary>
        /// The result getters return their initial empty or null values until FinishVerification
        /// has completed. VerifyMessage returns its result directly and does not set them.
        /// </summary>
        public byte[] GetContentDigest() {
            return contentDigest;
        }

        public SignerCertificate GetSignerCertificate() {
            return signerCertificate;
        }

        /// <summary>
        /// Replaces the certificates that are searched first for the signer, and must be set before
        /// FinishVerification. A certificate whose Hr() is "*" makes FindCertificate call hS on it
        /// to load a certificate by issuer and serial.
        /// </summary>
        public void SetSignerCertificates(CertificateList certificates) {
            signerCertificates = certificates;
        }

        /// <summary>
        /// Returns the certificates listed after the signer's own certificate in the message, as
        /// collected by VerifySigner.
        /// </summary>
        public CertificateList GetMatchedCertificates() {
            return matchedCertificates;
        }

        public string GetDigestAlgorithm() {
            return digestAlgorithm;
        }

        public string GetHashAlgorithmName() {
            return hashAlgorithmName;
        }

        public string GetSmimeCapabilities() {
            return smimeCapabilities;
        }

        public string GetSigningTime() {
            return signingTime;
        }

        /// <summary>
        /// When true, the content part of a multipart message goes through NormalizeLineEndings
        /// before it is hashed and sent to the sink.
        /// </summary>
        public void SetNormalizeLineEndings(bool value) {
            normalizeLineEndings = value;
        }

        /// <summary>
        /// When true, VerifySigner rejects with code 10192 any signer that does not use the PSS
        /// signature OID.
        /// </summary>
        public void SetRequireRsaPss(bool value) {
            requireRsaPss = value;
        }

        /// <summary>
        /// Supplies the signed content as a separate stream. FinishVerification reads it after the
        /// signature has been parsed. When it is set, embedded content buffered by AppendContent is
        /// not flushed.
        /// </summary>
        public void SetDetachedContent(CompressionStreamBase content) {
            detachedContent = content;
        }

        public void SetLogger(ILogger value) {
            logger = value;
        }

        /// <summary>
        /// With a callback present, VerifySignedData only reports every signer through the
        /// callback. It then returns an empty result without checking any signature.
        /// </summary>
        public void SetTryEachSigner(bool value) {
            tryEachSigner = value;
        }

        /// <summary>
        /// Turns on chain validation of the signer certificate against matchedCertificates; a
        /// failed validation is thrown as code 280.
        /// </summary>
        public void SetValidateChain(bool value) {
            validateChain = value;
        }

        /// <summary>
        /// Feeds in one chunk. Multipart input runs through the mimeState machine and always
        /// returns 0, because every byte is taken into mimeBuffer. Other input is PEM- and
        /// Base64-decoded as needed, put after pendingInput and handed to the parser. The return
        /// value then counts bytes consumed from that combined, decoded buffer, not from the
        /// caller's chunk.
        /// </summary>
        public int ProcessChunk(byte[] data, int offset, int count) {
            try {
                if (boundary.Length > 0) {
                    int index;
                    int end = offset + count;
                    byte[] part;
                    // State 0 buffers until the opening boundary appears, then drops everything up
                    // to it, the boundary itself and two more bytes. For a 5-byte boundary found
                    // at index 10, the first 17 bytes are dropped.
                    if (mimeState == 0) {
                        mimeBuffer.A(data, offset, end);
                        offset = end;
                        index = mimeBuffer.cH(boundary);
                        if (index < 0) {
                            return 0;
                        }
                        mimeBuffer.A(0, index + boundary.Length + 2);
                        mimeState = 1;
                    }
                    // State 1 looks for BufferConstants.q. If q is absent, DeflateEncoder.K with
                    // false decides whether to wait for more data or go straight to state 2. If q
                    // is present, K holds and ByteBuffer.Y places the boundary at or after q, the
                    // header block through q counts as signed content: it is hashed and sent on as
                    // a non-final piece.
                    if (mimeState == 1) {
                        mimeBuffer.A(data, offset, end);
                        offset = end;
                        index = mimeBuffer.cH(BufferConstants.q);
                        if (index < 0) {
                            if (!DeflateEncoder.K(mimeBuffer.A(), false)) {
                                mimeState = 2;
                            }
                            return 0;
                        }
                        if (DeflateEncoder.K(mimeBuffer.A(), true) && ByteBuffer.Y(mimeBuffer.A(), boundary) >= index) {
                            part = mimeBuffer.m(0, index + BufferConstants.q.Length);
                            mimeBuffer.A(0, index + BufferConstants.q.Length);
                            UpdateDigests(part);
                            dataSink.xb(part, 0, part.Length, false);
                        }
                        mimeState = 2;
                    }
                    // State 2 handles the content bytes. Until the boundary is seen, all but the
                    // last boundary.Length + 2 bytes are flushed, which keeps back enough to catch
                    // a boundary split across chunks. For a 7-byte boundary and 100 buffered
                    // bytes, 91 are flushed.
                    if (mimeState == 2) {
                        mimeBuffer.A(data, offset, end);
                        offset = end;
                        index = mimeBuffer.cH(boundary);
                        if (index < 0) {
                            if (mimeBuffer.H() > boundary.Length + 2) {
                                part = mimeBuffer.m(0, mimeBuffer.H() - (boundary.Length + 2));
                                // The original length is kept so the buffer drops exactly the raw
                                // bytes, even when normalization changes the size of the part.
                                int partLength = part.Length;
                                if (normalizeLineEndings) {
                                    part = NormalizeLineEndings(part);
                                }
                                UpdateDigests(part);
                                mimeBuffer.A(0, partLength);
                                dataSink.xb(part, 0, part.Length, false);
                            }
                            return 0;
                        }
                        // The two bytes just before the boundary are left out of the signed
                        // content, and this final piece goes to the sink flagged true. A boundary
                        // at index 0 or 1 sends nothing.
                        if (index > 1) {
                            part = mimeBuffer.m(0, index - 2);
                            if (normalizeLineEndings) {
                                part = NormalizeLineEndings(part);
                            }
                            UpdateDigests(part);
                            mimeBuffer.A(0, index + boundary.Length + 2);
                            dataSink.xb(part, 0, part.Length, true);
                        }
                        mimeState = 3;
                    }
                    // State 3 skips the signature part's headers by dropping everything through
                    // index + 4.
                    if (mimeState == 3) {
                        mimeBuffer.A(data, offset, end);
                        offset = end;
                        index = mimeBuffer.cH(BufferConstants.q);
                        if (index < 0) {
                            return 0;
                        }
                        mimeBuffer.A(0, index + 4);
                        mimeState = 4;
                    }
                    // State 4 takes everything before the next boundary as the signature body,
                    // which FinishVerification decodes later. Once in state 5, further input is
                    // ignored.
                    if (mimeState == 4) {
                        mimeBuffer.A(data, offset, end);
                        offset = end;
                        index = mimeBuffer.cH(boundary);
                        if (index >= 0) {
                            detachedSignature = mimeBuffer.m(0, index);
                            mimeState = 5;
                        }
                    }
                    return 0;
                }
                // When pemDecoder.A accepts the chunk, its decoded window replaces data, offset
                // and count, and an empty window means nothing is ready yet. Once PEM framing is
                // seen, a Base64 decoder is used from then on without sniffing.
                if (pemDecoder.A(data, offset, count)) {
                    data = pemDecoder.q();
                    offset = pemDecoder.J();
                    count = pemDecoder.o();
                    if (count == 0) {
                        return 0;
                    }
                    if (pemDecoder.n()) {
                        Log(logger, 1, "INFO", "Input message PEM encoded");
                    }
                    if (base64Decoder == null && pemDecoder.n()) {
                        detectBase64 = false;
                        base64Decoder = new Base64Decoder();
                    }
                }
                // Only the first chunk is sniffed. If DeflateEncoder.X judges it Base64, every
                // later chunk is decoded through the same decoder as well.
                if (detectBase64) {
                    if (DeflateEncoder.X(data, offset, count)) {
                        Log(logger, 1, "INFO", "Input message Base64 encoded");
                        base64Decoder = new Base64Decoder();
                    }
                    detectBase64 = false;
                }
                // The decoded output is a fresh array read from index 0.
                if (base64Decoder != null) {
                    data = base64Decoder.n(data, offset, count);
                    offset = 0;
                    count = data.Length;
                }
                // Unconsumed bytes from earlier calls come first, so the parser sees one
                // contiguous stream, and whatever it leaves is saved for the next call. With 3
                // pending and 10 new bytes, of which 8 are consumed, 5 stay pending.
                byte[] combined = new byte[pendingInput.Length + count];
                ArrayUtil.g(pendingInput, 0, combined, 0, pendingInput.Length);
                ArrayUtil.g(data, offset, combined, pendingInput.Length, count);
                int consumed = parser.hO(combined, 0);
                pendingInput = new byte[combined.Length - consumed];
                ArrayUtil.g(combined, consumed, pendingInput, 0, combined.Length - consumed);
                return consumed;
            } catch (Exception ex) {
                if (ex is CmsStreamException || ex is CmsAbortException) {
                    throw;
                }
                if (ex is CmsException && ((CmsException)ex).E() == 447) {
                    throw new CmsVerificationException(ex, 447, "Missing data.");
                }
                if (ex is CmsException && ((CmsException)ex).E() == 304) {
                    throw new CmsVerificationException(ex, 304, CmsException.A(ex));
                }
                throw new CmsVerificationException(ex, 10196, "Signature is not a correct PKCS7 signature.");
            }
        }

        /// <summary>
        /// Must run once, after the last chunk, and the order of its steps matters. Leftover PEM
        /// input is parsed and buffered embedded content is flushed as the final piece. The
        /// multipart signature is then decoded and parsed, and any detached content stream is
        /// hashed. Only after that are the digests finalized and checked; finalizing earlier would
        /// leave content out of them.
        /// </summary>
        public void FinishVerification() {
            try {
                byte[] remaining = pemDecoder.P();
                if (remaining != null) {
                    ProcessChunk(remaining, 0, remaining.Length);
                }
                // When a detached content stream is set, the buffered embedded bytes are neither
                // hashed nor sent.
                if (contentLength > 0 && detachedContent == null) {
                    UpdateDigests(contentBuffer, 0, contentLength);
                    dataSink.xb(contentBuffer, 0, contentLength, true);
                }
                if (boundary.Length > 0) {
                    Log(logger, 3, "VERIFY", "Detach message signature:  (" + detachedSignature.Length + ") " + ByteEncoding.Xf(detachedSignature));
                    detachedSignature = DecodeSignature(detachedSignature);
                    parser.n(detachedSignature);
                }
                if (detachedContent != null) {
                    // Reads until Qx returns 0 or less, hashing each read of up to 65536 bytes and
                    // passing it on as a non-final piece.
                    byte[] chunk = new byte[65536];
                    int read;
                    while ((read = detachedContent.Qx(chunk)) > 0) {
                        UpdateDigests(chunk, 0, read);
                        dataSink.xb(chunk, 0, read, false);
                    }
                }
                // Each FinalizeDigest closes its hash, and hashes that were never created pass
                // null.
                VerificationResult result = VerifySignedData(parser, callback, FinalizeDigest(md5Hash), FinalizeDigest(sha1Hash), FinalizeDigest(sha256Hash), FinalizeDigest(sha384Hash), FinalizeDigest(sha512Hash), FinalizeDigest(sha224Hash));
                // Copies the chosen digest name, the digest value, the signer certificate, the
                // capabilities, the hash name and the signing time for the getters.
                digestAlgorithm = result.jip;
                contentDigest = result.E;
                signerCertificate = result.X;
                smimeCapabilities = result.J;
                hashAlgorithmName = result.h;
                signingTime = result.S;
            } catch (Exception ex) {
                // CmsException codes and messages are kept; any other failure becomes code 10196.
                CmsException cmsException = ex as CmsException;
                if (cmsException != null) {
                    throw new CmsVerificationException(cmsException, cmsException.E(), cmsException.A());
                }
                throw new CmsVerificationException(ex, 10196, CmsException.A(ex));
            }
        }

        /// <summary>
        /// Verifies a complete signature without the streaming buffers or running hashes. A null
        /// content takes the signature's embedded octet-string content when there is one. With
        /// contentIsDigest, the same array is offered in every hash slot, so it must be the digest
        /// for the signer's algorithm. Otherwise every supported digest of the content is computed
        /// up front.
        /// </summary>
        public VerificationResult VerifyMessage(byte[] content, byte[] signature, bool contentIsDigest) {
            try {
                // No consumer is attached here: n parses the whole signature at once.
                ContentInfoParser messageParser = new ContentInfoParser((IContentConsumer)null);
                messageParser.n(signature);
                if (content == null && messageParser.h is SignedDataStructure) {
                    SignedDataStructure signedData = (SignedDataStructure)messageParser.h;
                    if (signedData.J.h is OctetStringValue) {
                        content = ((OctetStringValue)signedData.J.h).g();
                    }
                }
                if (contentIsDigest) {
                    return VerifySignedData(messageParser, callback, content, content, content, content, content, content);
                }
                return VerifySignedData(messageParser, callback, DigestComputer.u("md5", content), DigestComputer.u("sha1", content), DigestComputer.u("sha-256", content), DigestComputer.u("sha-384", content), DigestComputer.u("sha-512", content), DigestComputer.u("sha-224", content));
            } catch (Exception ex) {
                CmsException cmsException = ex as CmsException;
                if (cmsException != null) {
                    throw new CmsVerificationException(cmsException, cmsException.E(), cmsException.A());
                }
                throw new CmsVerificationException(ex, 10196, CmsException.A(ex));
            }
        }

        /// <summary>
        /// Runs the checks common to all signers. The parser must have finished (w), the content
        /// must be SignedData, and there must be at least one SignerInfo and exactly one digest
        /// algorithm. messageCertificates is refreshed from this message here, and VerifySigner
        /// relies on it.
        /// </summary>
        private VerificationResult VerifySignedData(ContentInfoParser messageParser, IVerificationCallback verificationCallback, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest) {
            if (!messageParser.w) {
                throw new CmsVerificationException(447, "No more data.");
            }
            if (!(messageParser.o.d is SignedDataStructure)) {
                throw new CmsVerificationException(10196, "Signature is not a correct PKCS7 signature.");
            }
            SignedDataStructure signedData = (SignedDataStructure)messageParser.o.d;
            messageCertificates = ExtractCertificates(signedData);
            if (signedData.e.s() <= 0) {
                throw new CmsVerificationException(10196, "Message was signed by multiple signers, or none.");
            }
            if (signedData.gxn.s() != 1) {
                throw new CmsVerificationException(10196, "Signed message contained multiple message digests, or else none.");
            }
            if (tryEachSigner && verificationCallback != null) {
                ReportSigners(signedData);
                return new VerificationResult();
            }
            // Logging is best-effort, so a field that cannot be rendered does not stop
            // verification.
            try {
                LogCertificates(logger, "VERIFY", signedData);
                LogSignerInfos(logger, "VERIFY", signedData);
            } catch (Exception) {
            }
            // With a single signer, its exception propagates unchanged.
            if (signedData.e.s() == 1) {
                return VerifySigner(messageParser, 0, verificationCallback, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
            }
            // With several signers, the first one that verifies wins. If none does, the error
            // thrown is the one from signer 0, not from the last.
            CmsVerificationException firstError = null;
            for (int signerIndex = 0; signerIndex < signedData.e.s(); signerIndex++) {
                try {
                    return VerifySigner(messageParser, signerIndex, verificationCallback, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
                } catch (CmsVerificationException ex) {
                    if (signerIndex == 0) {
                        firstError = ex;
                    }
                }
            }
            throw firstError;
        }

        /// <summary>
        /// Reports every SignerInfo through the callback's bp. It passes the issuer, serial and
        /// subject key identifier as strings, plus the matching message certificate's X() bytes, or
        /// BufferConstants.o when none matches. Only the message's own certificates are searched,
        /// without store lookup.
        /// </summary>
        private void ReportSigners(SignedDataStructure signedData) {
            for (int index = 0; index < signedData.e.s(); index++) {
                byte[] certificateData = BufferConstants.o;
                SignerInfoStructure signerInfo = (SignerInfoStructure)signedData.e.d(index);
                string issuer = OidNames.H(signerInfo.gxi.E.E);
                string serialNumber = ByteEncoding.Xf(signerInfo.gxi.O.X);
                byte[] subjectKeyId = signerInfo.gxj.X;
                CmsException[] error = new CmsException[1];
                SignerCertificate certificate = FindCertificate(issuer, serialNumber, subjectKeyId, messageCertificates, false, logger, error);
                if (error[0] != null) {
                    throw error[0];
                }
                if (certificate != null) {
                    certificateData = certificate.X();
                }
                if (callback != null) {
                    callback.bp(issuer, serialNumber, ByteEncoding.Xf(subjectKeyId), certificateData);
                }
            }
        }

        /// <summary>
        /// Dumps each certificate in the message at level 2. It returns at once unless the logger
        /// would print level 2, so callers need no checks of their own.
        /// </summary>
        public static void LogCertificates(ILogger log, string category, SignedDataStructure signedData) {
            if (log == null || log.Tbc() < 2 || !log.TbT()) {
                return;
            }
            Log(log, 2, category, "Certificate count: " + signedData.gxo.s());
            for (int index = 0; index < signedData.gxo.s(); index++) {
                CertificateChoice choice = (CertificateChoice)signedData.gxo.d(index);
                Log(log, 2, category, "-----BEGIN Certificate " + index + "-----");
                // A choice holds either a plain certificate (v) or an extended one (gxf). Any
                // other choice logs only its BEGIN and END lines.
                if (choice.v != null) {
                    Log(log, 2, category, "CertInfoType Certificate");
                    LogCertificate(log, category, choice.v);
                } else if (choice.gxf != null) {
                    Log(log, 2, category, "CertInfoType ExtendedCertificate");
                    ExtendedCertificate extended = choice.gxf;
                    Log(log, 2, category, "CMSVersion      : " + extended.v.y.N);
                    LogCertificate(log, category, extended.v.v);
                    Log(log, 2, category, "UnauthAttributes: " + ByteEncoding.Xf(extended.v.gxc.X));
                    Log(log, 2, category, "SignatureAlg    : " + extended.gxd.v.E + " (" + OidNames.gr(extended.gxd.v.E) + ")");
                    Log(log, 2, category, "SignatureVal    : (" + extended.gxe.X.Length + " bytes) " + ByteEncoding.Xf(extended.gxe.X));
                }
                Log(log, 2, category, "-----END Certificate " + index + "-----");
            }
        }

        /// <summary>
        /// Logs the TBS fields and outer signature of one certificate. The optional unique IDs and
        /// extensions appear only when present.
        /// </summary>
        private static void LogCertificate(ILogger log, string category, CertificateStructure certificate) {
            if (log == null || log.Tbc() < 2 || !log.TbT()) {
                return;
            }
            TbsCertificateStructure tbs = certificate.y;
            Log(log, 2, category, "Version          : " + ((VersionNumber)tbs.y.d).N);
            Log(log, 2, category, "Issuer           : " + OidNames.gc(OidNames.H(tbs.gwr.E)));
            Log(log, 2, category, "SerialNumber     : " + ByteEncoding.Xf(tbs.gwp.X));
            Log(log, 2, category, "Subject          : " + OidNames.H(tbs.T.E));
            Log(log, 2, category, "ValidityFrom     : " + tbs.gws.J.m());
            Log(log, 2, category, "ValidityTo       : " + tbs.gws.N.m());
            Log(log, 2, category, "PublicKeyAlg     : " + tbs.v.k.v.E + OidNames.go(tbs.v.k.v.E));
            if (tbs.gwt.g()) {
                Log(log, 2, category, "IssuerUniqueID   : " + ByteEncoding.Xf(tbs.gwt.X));
            }
            if (tbs.c.g()) {
                Log(log, 2, category, "SubjectUniqueID  : " + ByteEncoding.Xf(tbs.c.X));
            }
            if (tbs.gwu.g()) {
                Log(log, 2, category, "Extensions       : " + ByteEncoding.Xf(tbs.gwu.X));
            }
            Log(log, 2, category, "SignatureAlg     : " + certificate.gwy.v.E + " (" + OidNames.gr(certificate.gwy.v.E) + ")");
            Log(log, 2, category, "SignatureVal     : (" + certificate.gwz.X.Length + " bytes) " + ByteEncoding.Xf(certificate.gwz.X));
        }

        /// <summary>
        /// Logs each SignerInfo at level 2. The signer is identified by subject key identifier when
        /// one is present, otherwise by issuer and serial. The digest algorithm, signed attributes,
        /// PSS parameters, signature and unsigned attributes follow.
        /// </summary>
        public static void LogSignerInfos(ILogger log, string category, SignedDataStructure signedData) {
            if (log == null || log.Tbc() < 2 || !log.TbT()) {
                return;
            }
            Log(log, 2, category, "SignerInfo count : " + signedData.e.s());
            for (int index = 0; index < signedData.e.s(); index++) {
                SignerInfoStructure signerInfo = (SignerInfoStructure)signedData.e.d(index);
                Log(log, 2, category, "-----BEGIN SignerInfo " + index + "-----");
                Log(log, 2, category, "CMSVersion   : " + signerInfo.v.N);
                if (signerInfo.gxj.X.Length > 0) {
                    Log(log, 2, category, "SubjectKeyIdentifier : " + ByteEncoding.Xf(signerInfo.gxj.X));
                } else {
                    Log(log, 2, category, "Issuer       : " + OidNames.H(signerInfo.gxi.E.E));
                    Log(log, 2, category, "SerialNumber : " + ByteEncoding.Xf(signerInfo.gxi.O.X));
                }
                Log(log, 2, category, "DigestAlg    : " + signerInfo.gxk.v.E + " (" + HashNames.I(signerInfo.gxk.v.E) + ")");
                if (signerInfo.gxl.g()) {
                    for (int attributeIndex = 0; attributeIndex < signerInfo.gxl.s(); attributeIndex++) {
                        Attribute attribute = (Attribute)signerInfo.gxl.d(attributeIndex);
                        ObjectIdentifier value = attribute.N.d(0);
                        // The messageDigest attribute is decoded so that the log shows the digest
                        // bytes rather than their encoding.
                        if (attribute.L.E.Equals("1.2.840.113549.1.9.4")) {
                            DigestValue digest = new DigestValue();
                            digest.n(value.H());
                            Log(log, 2, category, "Signed digest: " + ByteEncoding.Xf(digest.X));
                        } else {
                            Log(log, 2, category, "SignedAttr " + attributeIndex + " : (" + attribute.L.E + ") " + ByteEncoding.Xf(value.H()));
                        }
                    }
                }
                Log(log, 2, category, "SignatureAlg : " + signerInfo.J.v.E + " (" + OidNames.gr(signerInfo.J.v.E) + ") ");
                // The cast to RsaPssParameters relies on the signature OID being the PSS one.
                if (signerInfo.J.v.E.Equals("1.2.840.113549.1.1.10")) {
                    RsaPssParameters pssParameters = (RsaPssParameters)signerInfo.J.O;
                    Log(log, 2, category, "PSS sigAlgorithm:     " + pssParameters.y.v.E);
                    Log(log, 2, category, "PSS maskGenAlgorithm: " + pssParameters.gxb.y.v.E);
                    Log(log, 2, category, "PSS saltLength:       " + pssParameters.N.N);
                }
                Log(log, 2, category, "SignatureVal : (" + signerInfo.X.X.Length + " bytes) " + ByteEncoding.Xf(signerInfo.X.X));
                if (signerInfo.gxm.g()) {
                    Log(log, 2, category, "UnsignedAttrs:  (" + signerInfo.gxm.X.Length + " bytes) " + ByteEncoding.Xf(signerInfo.gxm.X));
                }
                Log(log, 2, category, "-----END SignerInfo " + index + "-----");
            }
        }

        /// <summary>
        /// Checks one SignerInfo end to end and fills a VerificationResult. In order, it checks
        /// that the digest algorithms agree and that the signature algorithm is allowed, renders
        /// the issuer name and finds the certificate. It then runs optional chain validation, picks
        /// the precomputed content digest, checks the signed attributes and verifies the public-key
        /// signature. Every failure is rethrown as CmsVerificationException.
        /// </summary>
        private VerificationResult VerifySigner(ContentInfoParser messageParser, int signerIndex, IVerificationCallback verificationCallback, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest) {
            try {
                VerificationResult result = new VerificationResult();
                SignedDataStructure signedData = (SignedDataStructure)messageParser.o.d;
                DigestAlgorithmEntry digestEntry = (DigestAlgorithmEntry)signedData.gxn.d(0);
                SignerInfoStructure signerInfo = (SignerInfoStructure)signedData.e.d(signerIndex);
                // The signer's digest algorithm must equal the message's single digestAlgorithms
                // entry, because that entry chooses the content digest further down.
                if (!signerInfo.gxk.v.E.Equals(digestEntry.v.E)) {
                    throw new CmsVerificationException(10220, "Mismatch in message digest algorithm information.");
                }
                result.h = HashNames.d(signerInfo.J.v.E);
                // For PSS, the salt length from the parameters is passed to the signature check;
                // other schemes pass -1.
                bool isPss = signerInfo.J.v.E.Equals("1.2.840.113549.1.1.10");
                int saltLength = -1;
                if (isPss) {
                    RsaPssParameters pssParameters = (RsaPssParameters)signerInfo.J.O;
                    saltLength = pssParameters.N.N;
                } else if (requireRsaPss) {
                    throw new CmsException(10192, "S/MIME message was not signed with RSASSA-PSS.");
                }
                string signatureOid = signerInfo.J.v.E;
                // A fixed allow-list of signature OIDs. Any other OID, unless it is PSS, is
                // rejected with code 10220 before any certificate work starts.
                bool knownAlgorithm = signatureOid.Equals("1.2.840.113549.1.1.1")
                    || signatureOid.Equals("1.2.840.113549.1.1.4")
                    || signatureOid.Equals("1.2.840.113549.1.1.5")
                    || signatureOid.Equals("1.2.840.113549.1.1.11")
                    || signatureOid.Equals("1.2.840.113549.1.1.12")
                    || signatureOid.Equals("1.2.840.113549.1.1.13")
                    || signatureOid.Equals("1.2.840.113549.1.1.14")
                    || signatureOid.Equals("1.2.840.10045.2.1")
                    || signatureOid.Equals("1.2.840.10045.4.1")
                    || signatureOid.Equals("1.2.840.10045.4.3.1")
                    || signatureOid.Equals("1.2.840.10045.4.3.2")
                    || signatureOid.Equals("1.2.840.10045.4.3.3")
                    || signatureOid.Equals("1.2.840.10045.4.3.4")
                    || isPss;
                if (!knownAlgorithm) {
                    throw new CmsVerificationException(10220, "Message digest was encrypted with unknown algorithm: " + signatureOid);
                }
                byte[] serialBytes = signerInfo.gxi.O.X;
                // The serial is rendered as upper-case hex and used for the lookup, the error
                // messages and the callback.
                string serialNumber = ByteEncoding.Xf(serialBytes).ToUpper(CultureInfo.InvariantCulture);
                byte[] signature = signerInfo.X.X;
                // Builds the issuer as a comma-separated string from every RDN value in order. Tag
                // 30 values are decoded as UTF-16BE, tag 12 values with Xl and the rest with XV.
                // Values containing a comma are quoted, and attribute OIDs that OidNames.o knows
                // are replaced by its names, giving for example CN=Test CA, O="Example, Ltd".
                CertificateList nameComponents = signerInfo.gxi.E.E.L;
                string issuer = "";
                for (int componentIndex = 0; componentIndex < nameComponents.Count; componentIndex++) {
                    NameComponent component = (NameComponent)nameComponents[componentIndex];
                    CertificateList values = component.L;
                    for (int valueIndex = 0; valueIndex < values.Count; valueIndex++) {
                        NameValue nameValue = (NameValue)values[valueIndex];
                        string attributeType = nameValue.X.E;
                        string attributeValue;
                        if (nameValue.N.e == 30) {
                            attributeValue = ByteEncoding.vM(nameValue.N.X, "UTF-16BE");
                        } else if (nameValue.N.e == 12) {
                            attributeValue = ByteEncoding.Xl(nameValue.N.X);
                        } else {
                            attributeValue = ByteEncoding.XV(nameValue.N.X);
                        }
                        if (attributeValue.IndexOf(",", StringComparison.Ordinal) >= 0) {
                            attributeValue = "\"" + attributeValue + "\"";
                        }
                        if (OidNames.o(attributeType) != null) {
                            attributeType = OidNames.o(attributeType);
                        }
                        issuer = issuer + (issuer.Length > 0 ? ", " : "") + attributeType + "=" + attributeValue;
                    }
                }
                byte[] subjectKeyId = signerInfo.gxj.X;
                CmsException[] error = new CmsException[1];
                // The supplied signer certificates are searched first, with store lookup. The
                // certificates inside the message are searched only when no certificates were
                // supplied.
                Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + signerCertificates.Count);
                SignerCertificate certificate = FindCertificate(issuer, serialNumber, subjectKeyId, signerCertificates, true, logger, error);
                if (certificate == null && signerCertificates.Count == 0) {
                    Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + OidNames.gc(issuer) + ")");
                    certificate = FindCertificate(issuer, serialNumber, subjectKeyId, messageCertificates, false, logger, error);
                }
                // The callback hears about the signer before the outcome is known. When no
                // certificate was found, it still gets the identifiers, with BufferConstants.o in
                // place of the certificate.
                if (verificationCallback != null) {
                    byte[] certificateData = ByteEncoding.Xc(certificate == null ? BufferConstants.o : certificate.wd());
                    verificationCallback.bp(issuer, serialNumber, ByteEncoding.Xf(subjectKeyId).ToUpper(CultureInfo.InvariantCulture), certificateData);
                }
                // Runs the search of the supplied certificates once more, after the callback has
                // been invoked.
                if (certificate == null) {
                    Log(logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
                    certificate = FindCertificate(issuer, serialNumber, subjectKeyId, signerCertificates, true, logger, error);
                }
                // The error is chosen in this order. A store-load failure comes first. Then code
                // 10201 if certificates were supplied but none matched, and 10198 if no
                // certificate exists anywhere. Code 10201 covers every other case.
                if (certificate == null) {
                    if (error[0] != null) {
                        throw error[0];
                    }
                    if (signerCertificates != null && signerCertificates.Count > 0) {
                        throw new CmsVerificationException(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    if (messageCertificates == null || messageCertificates.Count == 0) {
                        throw new CmsVerificationException(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    throw new CmsVerificationException(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serialNumber + ".");
                }
                Log(logger, 1, "VERIFY", "Matched Issuer      : " + OidNames.gc(issuer));
                Log(logger, 1, "VERIFY", "Matched SerialNumber: " + ByteEncoding.Xf(signerInfo.gxi.O.X));
                // Walks the message certificates in order and collects every one after the first
                // whose serial (HM) equals the signer's. With the list [A, signer, B, C], it adds
                // B and C.
                bool signerFound = false;
                for (int certificateIndex = 0; certificateIndex < messageCertificates.Count; certificateIndex++) {
                    SignerCertificate messageCertificate = (SignerCertificate)messageCertificates[certificateIndex];
                    if (signerFound) {
                        matchedCertificates.Add(messageCertificate);
                    }
                    if (messageCertificate.HM().Equals(certificate.HM())) {
                        signerFound = true;
                    }
                }
                // OidNames.v validates the signer against the collected certificates. Any status
                // text goes to the callback under code 280, and a status other than
                // ValidationStatus.X aborts with the error text.
                if (validateChain) {
                    string[] statusText = new string[1];
                    string[] errorText = new string[1];
                    CertificateList chain = new CertificateList();
                    for (int chainIndex = 0; chainIndex < matchedCertificates.Count; chainIndex++) {
                        chain.Add(ByteEncoding.Xd(((SignerCertificate)matchedCertificates[chainIndex]).J()));
                    }
                    uint status = OidNames.v(certificate, chain, "", "", 0, (string)null, (string)null, statusText, errorText);
                    if (verificationCallback != null && !ByteEncoding.Om(statusText[0])) {
                        verificationCallback.D(280, statusText[0]);
                    }
                    if (status != ValidationStatus.X) {
                        throw new CmsException(280, errorText[0]);
                    }
                }
                // The signer certificate is parsed again to reach its public key.
                CertificateStructure certificateStructure = new CertificateStructure();
                certificateStructure.n(certificate.wd());
                ObjectIdentifier publicKey = certificateStructure.y.v.E;
                // Maps the digest OID to a name and picks the matching running digest, while
                // result.jip keeps the dashed spelling. The slot is null when the constructor did
                // not create that hash.
                string hashName = HashNames.E(digestEntry.v.E);
                if (hashName.Equals("md5")) {
                    result.jip = "md5";
                    result.E = md5Digest;
                } else if (hashName.Equals("sha1")) {
                    result.jip = "sha1";
                    result.E = sha1Digest;
                } else if (hashName.Equals("sha256")) {
                    result.jip = "sha-256";
                    result.E = sha256Digest;
                } else if (hashName.Equals("sha384")) {
                    result.jip = "sha-384";
                    result.E = sha384Digest;
                } else if (hashName.Equals("sha512")) {
                    result.jip = "sha-512";
                    result.E = sha512Digest;
                } else if (hashName.Equals("sha224")) {
                    result.jip = "sha-224";
                    result.E = sha224Digest;
                } else {
                    throw new CmsVerificationException(10196, "Unsupported hash algorithm: " + digestEntry.v.E);
                }
                byte[] computedHash = ByteEncoding.B(result.E);
                Log(logger, 2, "VERIFY", "Computed hash: " + ByteEncoding.Xf(computedHash));
                byte[] signedHash = null;
                // Without signed attributes, the signature covers the content digest itself. With
                // them, it covers the digest of the attribute set, and the content digest must
                // appear in the messageDigest attribute.
                if (!signerInfo.gxl.fgc) {
                    signedHash = computedHash;
                } else {
                    byte[] signedAttributes = signerInfo.gxl.H();
                    // Replaces the first byte with 49, the DER SET tag that CMS requires when
                    // hashing signed attributes. Without this the digest would not match the one
                    // the signer computed.
                    signedAttributes[0] = 49;
                    signedHash = ComputeDigest(signedAttributes, digestEntry.v.E);
                    bool digestFound = false;
                    for (int attributeIndex = 0; attributeIndex < signerInfo.gxl.s(); attributeIndex++) {
                        Attribute attribute = (Attribute)signerInfo.gxl.d(attributeIndex);
                        AttributeValues values;
                        if (attribute.L.E.Equals("1.2.840.113549.1.9.4")) {
                            values = attribute.N;
                            // Exactly one messageDigest value is required, and its bytes must
                            // equal the computed content digest.
                            if (values.s() != 1) {
                                throw new CmsVerificationException(10196, "Could not find Message Digest in authenticatedAttributes.");
                            }
                            ObjectIdentifier digestNode = values.d(0);
                            DigestValue digest = new DigestValue();
                            digest.n(digestNode.H());
                            if (!ByteArraysEqual(digest.X, computedHash)) {
                                throw new CmsVerificationException(10196, "Message digest mismatch in signature.");
                            }
                            digestFound = true;
                        } else if (attribute.L.E.Equals("1.2.840.113549.1.9.15")) {
                            values = attribute.N;
                            if (values.s() >= 1) {
                                ObjectIdentifier capabilitiesNode = values.d(0);
                                result.J = ParseSmimeCapabilities(capabilitiesNode.X);
                            }
                        } else if (attribute.L.E.Equals("1.2.840.113549.1.9.5")) {
                            values = attribute.N;
                            if (values.s() >= 1) {
                                ObjectIdentifier timeNode = values.d(0);
                                TimeValue time = new TimeValue();
                                time.n(timeNode.H());
                                try {
                                    result.S = time.m();
                                } catch (CmsException ex) {
                                    if (verificationCallback != null) {
                                        verificationCallback.D(10192, ex.A());
                                    }
                                    Log(logger, 1, "VERIFY", ex.A());
                                }
                            }
                        }
                    }
                    // Signed attributes that carry no messageDigest attribute are rejected.
                    if (!digestFound) {
                        throw new CmsVerificationException(10196, "Unable to find message digest in signature.");
                    }
                }
                object keyParameters;
                // OidNames.rY on the key algorithm OID chooses the key form. A result of 3 builds
                // an RsaKeyHolder from the algorithm parameters and the key bits; anything else is
                // read as an RSA modulus and exponent.
                if (OidNames.rY(certificateStructure.y.v.k.v.E) == 3) {
                    RsaKeyHolder keyHolder = new RsaKeyHolder();
                    keyHolder.X(((KeyHolder)certificateStructure.y.v.k.O).E);
                    keyHolder.s(publicKey.X);
                    keyParameters = keyHolder;
                } else {
                    keyParameters = new RSAParameters() { Exponent = ((RsaPublicKey)publicKey).O.X, Modulus = ((RsaPublicKey)publicKey).a.X };
                }
                // The signature is checked with the last argument true and, if that fails, again
                // with false; either pass accepts the signature.
                bool valid = HashFactory.v(keyParameters, signature, signedHash, hashName, isPss, hashName, saltLength, true);
                if (!valid) {
                    valid = HashFactory.v(keyParameters, signature, signedHash, hashName, isPss, hashName, saltLength, false);
                }
                if (!valid) {
                    throw new CmsVerificationException(10196, "Signature is not valid!");
                }
                // The certificate is recorded in the result only after a successful check.
                result.X = certificate;
                Log(logger, 2, "VERIFY", "Matched SignerInfo index: " + signerIndex);
                return result;
            } catch (Exception ex) {
                CmsException cmsException = ex as CmsException;
                if (cmsException != null) {
                    throw new CmsVerificationException(cmsException, cmsException.E(), cmsException.A());
                }
                throw new CmsVerificationException(ex, 10196, CmsException.A(ex));
            }
        }

        /// <summary>
        /// Makes a SignerCertificate from every certificate choice: plain certificates directly,
        /// extended ones through their inner certificate. An empty choice is reported through the
        /// callback but is not fatal. The message order is kept, and the chain collection in
        /// VerifySigner depends on it.
        /// </summary>
        private CertificateList ExtractCertificates(SignedDataStructure signedData) {
            CertificateList certificates = new CertificateList();
            for (int index = 0; index < signedData.gxo.s(); index++) {
                CertificateChoice choice = (CertificateChoice)signedData.gxo.d(index);
                if (choice.v != null) {
                    certificates.Add(new SignerCertificate(choice.v.H()));
                } else if (choice.gxf != null) {
                    certificates.Add(new SignerCertificate(choice.gxf.v.v.H()));
                } else if (callback != null) {
                    callback.D(10196, "Signed content contained an empty certificate.");
                }
            }
            return certificates;
        }

        /// <summary>
        /// Returns the first candidate that matches either by issuer plus serial or by a non-empty
        /// subject key identifier; null or empty candidates give null. Issuers are compared after
        /// OidNames.gc on both sides, and serials are compared as bytes. With allowStoreLookup, a
        /// wildcard candidate loads its certificate by issuer and serial. A failed load is written
        /// to error[0] and null is returned.
        /// </summary>
        private SignerCertificate FindCertificate(string issuer, string serialNumber, byte[] subjectKeyId, CertificateList candidates, bool allowStoreLookup, ILogger log, CmsException[] error) {
            if (candidates == null || candidates.Count == 0) {
                return null;
            }
            SignerCertificate found = null;
            issuer = OidNames.gc(issuer);
            for (int index = 0; index < candidates.Count; index++) {
                SignerCertificate candidate = (SignerCertificate)candidates[index];
                if (log != null && log.Tbc() >= 2 && log.TbT()) {
                    LogBuilder builder = new LogBuilder();
                    builder.J("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] { OidNames.gc(candidate.Hw()), candidate.HM() });
                    builder.A("SignerInfo issuer: %s, serialNumber: %s", new object[] { OidNames.gc(issuer), serialNumber });
                    Log(log, 2, "VERIFY", builder.A());
                }
                string candidateSerial = candidate.HM();
                // An odd-length hex serial gets a leading zero so that it converts to whole bytes,
                // so ABC becomes 0ABC.
                candidateSerial = candidateSerial.Length % 2 == 1 ? "0" + candidateSerial : candidateSerial;
                bool matches = candidate != null
                    && ((OidNames.gc(candidate.Hw()).Equals(issuer) && OidNames.gu(ByteEncoding.XU(serialNumber), ByteEncoding.XU(candidateSerial)))
                        || (subjectKeyId != null && subjectKeyId.Length > 0 && ByteArraysEqual(candidate.wE(), subjectKeyId)));
                if (matches) {
                    found = candidate;
                    break;
                }
            }
            if (allowStoreLookup && found == null) {
                for (int index = 0; index < candidates.Count; index++) {
                    SignerCertificate candidate = (SignerCertificate)candidates[index];
                    if (candidate != null && candidate.Hr().Equals("*")) {
                        try {
                            candidate.hS(issuer, serialNumber);
                        } catch (Exception) {
                            error[0] = new CmsVerificationException(10201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serialNumber + ".");
                            return null;
                        }
                        found = candidate;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Splits the attribute value into consecutive top-level elements and takes the first OID
        /// of each. It maps each OID to a name and joins the distinct names with commas, so two
        /// elements with the same OID yield one name. Parsing stops at an element whose header
        /// lacks bit 16 or whose size Aj() + A() runs past the remaining bytes. Empty input gives
        /// an empty string.
        /// </summary>
        private static string ParseSmimeCapabilities(byte[] data) {
            CertificateList capabilities = new CertificateList();
            while (data.Length > 0) {
                AsnReader reader = new AsnReader(data);
                reader.AM();
                if ((reader.V() & 16) != 16) {
                    break;
                }
                if (reader.Aj() + reader.A() > data.Length) {
                    break;
                }
                // Copies out this element and carries on with the bytes after it.
                byte[] element = new byte[reader.Aj() + reader.A()];
                byte[] rest = new byte[data.Length - element.Length];
                ArrayUtil.g(data, 0, element, 0, element.Length);
                ArrayUtil.g(data, element.Length, rest, 0, rest.Length);
                data = rest;
                reader = new AsnReader(element);
                reader.W();
                string oid = reader.Ax();
                string name = OidNames.go(oid);
                bool exists = false;
                for (int index = 0; index < capabilities.Count; index++) {
                    if (capabilities[index].Equals(name)) {
                        exists = true;
                        break;
                    }
                }
                if (!exists) {
                    capabilities.Add(name);
                }
            }
            string result = "";
            for (int index = 0; index < capabilities.Count; index++) {
                if (index == 0) {
                    result = result + capabilities[index];
                } else {
                    result = result + "," + capabilities[index];
                }
            }
            return result;
        }

        /// <summary>
        /// Called by the parser with embedded content. Bytes collect in contentBuffer while the
        /// total stays below 65536. Once a chunk would reach that, the buffered and new bytes are
        /// hashed and sent together as a non-final piece and the buffer resets; 60000 buffered plus
        /// 10000 new sends 70000 bytes. FinishVerification flushes the remainder.
        /// </summary>
        public void AppendContent(byte[] data, int offset, int count) {
            if (contentLength + count < contentBuffer.Length) {
                ArrayUtil.g(data, offset, contentBuffer, contentLength, count);
                contentLength += count;
            } else {
                byte[] content = new byte[contentLength + count];
                ArrayUtil.g(contentBuffer, 0, content, 0, contentLength);
                ArrayUtil.g(data, offset, content, contentLength, count);
                UpdateDigests(content, 0, content.Length);
                if (logger != null && logger.Tbc() >= 3) {
                    Log(logger, 3, "VERIFY", "Encapsulated content : " + ByteEncoding.Xf(content));
                }
                dataSink.xb(content, 0, content.Length, false);
                contentLength = 0;
            }
        }

        /// <summary>
        /// Scans the parsed headers for Content-Type and reads micalg and boundary from the
        /// parameters after the first ';'. The first non-empty value of each is kept, and the scan
        /// stops once both are found. A header value with no ';', or one that starts with ';', adds
        /// nothing.
        /// </summary>
        private void ParseContentType(string contentType, string[] micalg, string[] boundaryValue) {
            micalg[0] = boundaryValue[0] = "";
            CertificateList headers = new CertificateList();
            MimeParser.L(headers, contentType);
            for (int index = 0; index < headers.Count; index++) {
                MimeHeader header = (MimeHeader)headers[index];
                if (!header.A("Content-Type")) {
                    continue;
                }
                if (!(micalg[0].Length > 0 && boundaryValue[0].Length > 0)) {
                    string value = header.o();
                    int separator = value.IndexOf(';');
                    if (separator > 0) {
                        CertificateList parameters = MimeParameters.g(ByteEncoding.vW(value, separator + 1).Trim());
                        if (micalg[0].Length <= 0) {
                            micalg[0] = MimeParameters.A(parameters, "micalg");
                        }
                        if (boundaryValue[0].Length <= 0) {
                            boundaryValue[0] = MimeParameters.A(parameters, "boundary");
                        }
                    }
                }
                if (micalg[0].Length > 0 && boundaryValue[0].Length > 0) {
                    break;
                }
            }
        }

        /// <summary>
        /// Compares byte by byte. Two nulls count as equal, and a single null as unequal.
        /// </summary>
        public static bool ByteArraysEqual(byte[] first, byte[] second) {
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            if (first.Length != second.Length) {
                return false;
            }
            for (int index = 0; index < first.Length; index++) {
                if (first[index] != second[index]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hashes the data with the algorithm that HashNames.I names for the OID; a
        /// CryptographicException becomes a CmsException.
        /// </summary>
        private static byte[] ComputeDigest(byte[] data, string algorithmOid) {
            try {
                return DigestComputer.u(HashNames.I(algorithmOid), data);
            } catch (CryptographicException ex) {
                throw new CmsException(ex);
            }
        }

        /// <summary>
        /// Scans the first 5000 bytes, or all of them if there are fewer. If every byte is space,
        /// tab, CR, LF or in the range 43..122, the whole buffer goes through ByteEncoding.m. A
        /// single byte outside that, such as 0 or 200, sends it through ByteEncoding.B.
        /// </summary>
        private static byte[] DecodeSignature(byte[] data) {
            int limit = 5000;
            if (data.Length < 5000) {
                limit = data.Length;
            }
            for (int index = 0; index < limit; index++) {
                byte value = data[index];
                bool textual = (value >= 43 || value == 32 || value == 13 || value == 10 || value == 9) && value <= 122;
                if (!textual) {
                    return ByteEncoding.B(data);
                }
            }
            return ByteEncoding.m(data);
        }

        private void UpdateDigests(byte[] data) {
            UpdateDigests(data, 0, data.Length);
        }

        /// <summary>
        /// Feeds the same bytes to every hash that exists, so all created digests cover identical
        /// content in the order of the calls. Any hashing error becomes code 10220.
        /// </summary>
        private void UpdateDigests(byte[] data, int offset, int count) {
            try {
                if (md5Hash != null) {
                    md5Hash.TransformBlock(data, offset, count, data, offset);
                }
                if (sha1Hash != null) {
                    sha1Hash.TransformBlock(data, offset, count, data, offset);
                }
                if (sha256Hash != null) {
                    sha256Hash.TransformBlock(data, offset, count, data, offset);
                }
                if (sha384Hash != null) {
                    sha384Hash.TransformBlock(data, offset, count, data, offset);
                }
                if (sha512Hash != null) {
                    sha512Hash.TransformBlock(data, offset, count, data, offset);
                }
                if (sha224Hash != null) {
                    sha224Hash.TransformBlock(data, offset, count, data, offset);
                }
            } catch (Exception) {
                throw new CmsException(10220, "Unable to calculate message digest.");
            }
        }

        /// <summary>
        /// Closes the hash with an empty final block and returns its value through HashFactory.u. A
        /// hash that was never created gives null.
        /// </summary>
        private byte[] FinalizeDigest(HashAlgorithm hash) {
            if (hash == null) {
                return null;
            }
            try {
                byte[] empty = new byte[0];
                hash.TransformFinalBlock(empty, 0, 0);
            } catch (Exception) {
                throw new CmsException(10220, "Unable to calculate message digest.");
            }
            return HashFactory.u(hash);
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it copies the part into a ByteBuffer
        /// and runs ByteBuffer.H twice against BufferConstants.T, once with BufferConstants.b and
        /// once with the CR CR LF sequence. The rewritten bytes are what get hashed and sent.
        /// </summary>
        private static byte[] NormalizeLineEndings(byte[] data) {
            if (data == null || data.Length <= 0) {
                return data;
            }
            ByteBuffer buffer = new ByteBuffer();
            buffer.H(data);
            buffer.H(BufferConstants.b, BufferConstants.T);
            byte[] doubledLineEnd = new byte[] { 13, 13, 10 };
            buffer.H(doubledLineEnd, BufferConstants.T);
            return buffer.A();
        }

        /// <summary>
        /// Writes only when a logger exists, its level Tbc() is at least the requested level and
        /// TbT() is true.
        /// </summary>
        private static void Log(ILogger log, int level, string category, string message) {
            if (log != null && log.Tbc() >= level && log.TbT()) {
                log.DF(level, message, category);
            }
        }
    }
}
