/*
 * Verifies S/MIME signed messages by hashing the signed content as it streams in, then checking a
 * CMS SignedData signature against those hashes. ProcessBytes is fed the input chunk by chunk.
 * When the headers name a multipart boundary, it runs a small state machine that hashes the first
 * body part and collects the detached signature part. Otherwise it unwraps optional PEM or Base64
 * and passes the bytes to a ContentInfoDecoder, built with this instance as its sink.
 * FinishVerification must run once after all input: it flushes buffered content, parses the
 * signature, finalizes the hashes and verifies, and the getters then expose the results. Hash
 * objects, buffers and state are shared across calls, so one instance serves one message.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    /// Shared by every call below; the ContentInfoDecoder created in the constructor holds a
    /// reference to this instance.
    /// </summary>
    internal sealed class SignedMimeVerifier : OutputSink
    {
        /// <summary>
        /// Receives every chunk of signed content through VerifyBody, in the same order the bytes
        /// are hashed.
        /// </summary>
        private ISecureMimeHost host = null;
        private ContentInfoDecoder decoder = null;
        /// <summary>
        /// Bytes the ContentInfoDecoder did not consume on the last ProcessBytes call; they are
        /// prepended to the next chunk so no input is lost between calls.
        /// </summary>
        private byte[] pending = new byte[0];
        /// <summary>
        /// Filled by FinishVerification with the digest that VerifySigner picked for the signer's
        /// hash algorithm; empty until then.
        /// </summary>
        private byte[] messageDigest = new byte[0];
        /// <summary>
        /// Collected in boundary mode from the signature part. It may be Base64 text or raw DER
        /// until DecodeSignature resolves it.
        /// </summary>
        private byte[] detachedSignature = new byte[0];
        /// <summary>
        /// The multipart delimiter, "--" plus the boundary parameter. Its length being nonzero
        /// switches ProcessBytes into boundary mode.
        /// </summary>
        private byte[] boundary = new byte[0];
        private CertStoreSettings signingCertificate = null;
        /// <summary>
        /// Caller-supplied certificates that are searched first; an entry whose subject is "*"
        /// allows a store lookup in FindCertificate.
        /// </summary>
        private ItemList signerCertificates = null;
        /// <summary>
        /// Certificates carried inside the SignedData, rebuilt by CollectCertificates on each
        /// VerifySignedData call.
        /// </summary>
        private ItemList embeddedCertificates = null;
        /// <summary>
        /// Running hashes. The constructor creates only those named by micalg, or all of them when
        /// micalg is absent or unknown; a null field is skipped by UpdateDigests and yields a null
        /// digest from FinishDigest.
        /// </summary>
        private HashAlgorithm md5 = null;
        private HashAlgorithm sha1 = null;
        private HashAlgorithm sha256 = null;
        private HashAlgorithm sha384 = null;
        private HashAlgorithm sha512 = null;
        private HashAlgorithm sha224 = null;
        /// <summary>
        /// Holds unconsumed boundary-mode input across ProcessBytes calls, so that boundaries and
        /// header terminators split between chunks are still found.
        /// </summary>
        private ByteBuffer buffer = new ByteBuffer();
        /// <summary>
        /// Boundary-mode position: 0 seeks the first boundary, 1 reads the first part's headers, 2
        /// hashes its body, 3 skips the signature part's headers, 4 collects the signature, 5
        /// ignores the rest.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Embedded certificates that follow the signer's certificate in the SignedData list;
        /// VerifySigner appends to this and passes it to chain validation.
        /// </summary>
        private ItemList matchedCertificates = new ItemList();
        /// <summary>
        /// True only until the first non-PEM chunk is examined, so the Base64 test runs on a single
        /// sample.
        /// </summary>
        private bool detectBase64 = true;
        private Base64Decoder base64Decoder = null;
        private PemBlockReader pemReader = new PemBlockReader();
        /// <summary>
        /// Count of encapsulated-content bytes held in contentBuffer and not yet hashed.
        /// </summary>
        private int contentLength = 0;
        /// <summary>
        /// Batch buffer for BufferEncapsulatedContent: content is hashed and passed to the host
        /// once a batch would reach 65536 bytes, and the remainder is flushed in
        /// FinishVerification.
        /// </summary>
        private byte[] contentBuffer = new byte[65536];
        private String hashAlgorithmName = "";
        private String smimeCapabilities = "";
        private String signingTime = "";
        private bool canonicalizeLineEndings = false;
        private bool rejectNonPss = false;
        private bool tryAllSigners = false;
        /// <summary>
        /// When true, VerifySigner validates the signer certificate's chain; SetSkipChainValidation
        /// writes this field directly.
        /// </summary>
        private bool validateChain = false;
        private String signatureAlgorithmName = "";
        private LogSinkBase reporter = null;
        /// <summary>
        /// When set, the signed content is read from this stream in FinishVerification instead of
        /// from the buffered encapsulated content.
        /// </summary>
        private StreamWrapper detachedContentSource = null;
        private Logger log = null;

        /// <summary>
        /// Chains to the full constructor with ignoreMicAlgorithm false, so a micalg parameter in
        /// the headers limits hashing to one algorithm.
        /// </summary>
        internal SignedMimeVerifier(LogSinkBase reporter, ISecureMimeHost host, ItemList signerCertificates, String headers) : this(reporter, host, signerCertificates, headers, false)
        {
        }

        /// <summary>
        /// Reads micalg and boundary from the Content-Type header and creates the hash objects.
        /// With ignoreMicAlgorithm true every supported hash is computed, which lets the digest be
        /// chosen later from the signature itself.
        /// </summary>
        internal SignedMimeVerifier(LogSinkBase reporter, ISecureMimeHost host, ItemList signerCertificates, String headers, bool ignoreMicAlgorithm)
        {
            this.reporter = reporter;
            this.host = host;
            this.signerCertificates = signerCertificates;
            decoder = new ContentInfoDecoder(this);
            try
            {
                // Single-element arrays act as out parameters that ParseContentType fills.
                String[] micAlgorithm, boundaryValue;
                micAlgorithm = new String[] { "" };
                boundaryValue = new String[] { "" };
                ParseContentType(headers, micAlgorithm, boundaryValue);
                if (boundaryValue[0] != null && boundaryValue[0].Length > 0)
                {
                    // Example: boundary parameter "b1" becomes the bytes of "--b1", the form that
                    // appears at the start of each delimiter line.
                    boundary = StringHelper.ToBytes("--" + boundaryValue[0]);
                    Log(log, 1, "VERIFY", "Input message boundary: " + boundaryValue[0]);
                }
                if (ignoreMicAlgorithm)
                {
                    micAlgorithm[0] = "";
                }
                // micalg accepts both dashed and undashed spellings; only the matching hash is
                // computed, so a signature using a different digest finds its digest null later.
                if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha1") || StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha-1"))
                {
                    sha1 = ArrayUtil.CreateHash("sha1");
                }
                else if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "md5"))
                {
                    md5 = ArrayUtil.CreateHash("md5");
                }
                else if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha-256") || StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha256"))
                {
                    sha256 = ArrayUtil.CreateHash("sha-256");
                }
                else if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha-384") || StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha384"))
                {
                    sha384 = ArrayUtil.CreateHash("sha-384");
                }
                else if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha-512") || StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha512"))
                {
                    sha512 = ArrayUtil.CreateHash("sha-512");
                }
                else if (StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha-224") || StringHelper.EqualsIgnoreCase(micAlgorithm[0], "sha224"))
                {
                    sha224 = ArrayUtil.CreateHash("sha-224");
                }
                else
                {
                    // No usable micalg: compute all six hashes. Failures creating md5 and sha-224
                    // are swallowed, so those digests can be null, while the other four must
                    // succeed.
                    sha1 = ArrayUtil.CreateHash("sha1");
                    try
                    {
                        md5 = ArrayUtil.CreateHash("md5");
                    }
                    catch (Exception)
                    {
                    }
                    sha256 = ArrayUtil.CreateHash("sha-256");
                    sha384 = ArrayUtil.CreateHash("sha-384");
                    sha512 = ArrayUtil.CreateHash("sha-512");
                    try
                    {
                        sha224 = ArrayUtil.CreateHash("sha-224");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (CryptographicException ex)
            {
                // A hash that cannot be created is reported with code 10220, the code used for
                // digest failures elsewhere in this class.
                throw new ArchiveException(10220, ex.Message);
            }
        }
        /// <summary>
        /// Valid only after FinishVerification; it is the same array the chosen hash produced, not
        /// a copy.
        /// </summary>
        public byte[] GetMessageDigest()
        {
            byte[] result = messageDigest;
            return result;
        }
        /// <summary>
        /// The certificate whose key verified the signature, set by FinishVerification; null before
        /// then.
        /// </summary>
        public CertStoreSettings GetSigningCertificate()
        {
            CertStoreSettings result = signingCertificate;
            return result;
        }
        public void SetSignerCertificates(ItemList certificates)
        {
            signerCertificates = certificates;
        }
        /// <summary>
        /// Filled during VerifySigner with the embedded certificates that follow the signer's
        /// certificate.
        /// </summary>
        public ItemList GetMatchedCertificates()
        {
            ItemList result = matchedCertificates;
            return result;
        }
        /// <summary>
        /// Names such as "sha-256", set from the signer's digest algorithm after verification.
        /// </summary>
        public String GetHashAlgorithmName()
        {
            String result = hashAlgorithmName;
            return result;
        }
        public String GetSignatureAlgorithmName()
        {
            String result = signatureAlgorithmName;
            return result;
        }
        /// <summary>
        /// Comma-separated, de-duplicated names parsed from the capabilities signed attribute;
        /// empty if that attribute is absent.
        /// </summary>
        public String GetSmimeCapabilities()
        {
            String result = smimeCapabilities;
            return result;
        }
        /// <summary>
        /// Formatted signing-time attribute; stays empty if it is absent or fails to format.
        /// </summary>
        public String GetSigningTime()
        {
            String result = signingTime;
            return result;
        }
        /// <summary>
        /// When true, boundary-mode body parts have their line endings rewritten by
        /// CanonicalizeLineEndings before hashing.
        /// </summary>
        public void SetCanonicalizeLineEndings(bool value)
        {
            canonicalizeLineEndings = value;
        }
        /// <summary>
        /// When true, VerifySigner rejects any signer whose signature algorithm is not RSASSA-PSS.
        /// </summary>
        public void SetRejectNonPssSignatures(bool value)
        {
            rejectNonPss = value;
        }
        public void SetDetachedContentSource(StreamWrapper source)
        {
            detachedContentSource = source;
        }
        public void SetDiagnosticLog(Logger logger)
        {
            log = logger;
        }
        /// <summary>
        /// When true and a reporter exists, VerifySignedData only reports each signer and returns
        /// an empty result without verifying anything.
        /// </summary>
        public void SetTryAllSigners(bool value)
        {
            tryAllSigners = value;
        }
        public void SetSkipChainValidation(bool value)
        {
            validateChain = value;
        }
        /// <summary>
        /// Consumes one chunk of input. In boundary mode it always returns 0 and keeps its own
        /// buffer; otherwise it returns how many bytes the decoder consumed from the combined
        /// pending-plus-new data. The states fall through, so one call can advance several states.
        /// Each state appends the rest of the chunk and then sets offset to end, which makes later
        /// appends in the same call add nothing.
        /// </summary>
        public int ProcessBytes(byte[] data, int offset, int count)
        {
            int index, end;
            byte[] part;
            int partLength;
            byte[] combined;
            int consumed, result;
            try
            {
                if (boundary.Length > 0)
                {
                    index = 0;
                    end = offset + count;
                    if (state == 0)
                    {
                        // State 0: wait for the first delimiter, then drop it and the two bytes
                        // after it, the line break that ends the delimiter line.
                        buffer.AppendRange(data, offset, end);
                        offset = end;
                        index = buffer.IndexOfBytes(boundary);
                        if (index < 0)
                        {
                            return 0;
                        }
                        buffer.RemoveRange(0, index + boundary.Length + 2);
                        state = 1;
                    }
                    if (state == 1)
                    {
                        buffer.AppendRange(data, offset, end);
                        offset = end;
                        // State 1: if the first part has its own header block, those headers are
                        // signed content and must be hashed before the body.
                        index = buffer.IndexOfBytes(ByteConstants.HeaderTerminator);
                        if (index < 0)
                        {
                            // With no terminator yet, input that does not look like headers means
                            // the part has none, so hashing of the body starts at once.
                            if (!SecureMimeDecoder.LooksLikeHeaders(buffer.ToArray(), false))
                            {
                                state = 2;
                            }
                            return 0;
                        }
                        // The headers are hashed only if the terminator comes before the next
                        // boundary; otherwise the bytes stay in the buffer and are hashed as body.
                        if (SecureMimeDecoder.LooksLikeHeaders(buffer.ToArray(), true) && ByteBuffer.IndexOf(buffer.ToArray(), boundary) >= index)
                        {
                            part = buffer.Slice(0, index + ByteConstants.HeaderTerminator.Length);
                            buffer.RemoveRange(0, index + ByteConstants.HeaderTerminator.Length);
                            UpdateDigests(part);
                            host.VerifyBody(part, 0, part.Length, false);
                        }
                        state = 2;
                    }
                    if (state == 2)
                    {
                        buffer.AppendRange(data, offset, end);
                        offset = end;
                        index = buffer.IndexOfBytes(boundary);
                        if (index < 0)
                        {
                            // State 2 without a boundary: hash all but the last boundary.Length +
                            // 2 bytes, since a delimiter could start in that tail and must not be
                            // hashed. Example: boundary "--b1" (4 bytes) with 20 bytes buffered
                            // hashes 14 and keeps 6.
                            if (buffer.Length() > boundary.Length + 2)
                            {
                                part = buffer.Slice(0, buffer.Length() - (boundary.Length + 2));
                                // The length is taken before canonicalization, because only the
                                // raw bytes are removed from the buffer while the rewritten copy
                                // may be longer.
                                partLength = part.Length;
                                if (canonicalizeLineEndings)
                                {
                                    part = CanonicalizeLineEndings(part);
                                }
                                UpdateDigests(part);
                                buffer.RemoveRange(0, partLength);
                                host.VerifyBody(part, 0, part.Length, false);
                            }
                            return 0;
                        }
                        // The two bytes just before the delimiter are its leading line break and
                        // are excluded from the hashed body. If fewer than two bytes come before
                        // it, nothing is hashed.
                        if (index > 1)
                        {
                            part = buffer.Slice(0, index - 2);
                            if (canonicalizeLineEndings)
                            {
                                part = CanonicalizeLineEndings(part);
                            }
                            UpdateDigests(part);
                            buffer.RemoveRange(0, index + boundary.Length + 2);
                            // The final flag is true only for this last piece of the first part.
                            host.VerifyBody(part, 0, part.Length, true);
                        }
                        state = 3;
                    }
                    if (state == 3)
                    {
                        buffer.AppendRange(data, offset, end);
                        offset = end;
                        // State 3: skip the signature part's headers. The removal assumes a
                        // four-byte terminator after the found index.
                        index = buffer.IndexOfBytes(ByteConstants.HeaderTerminator);
                        if (index < 0)
                        {
                            return 0;
                        }
                        buffer.RemoveRange(0, index + 4);
                        state = 4;
                    }
                    if (state == 4)
                    {
                        buffer.AppendRange(data, offset, end);
                        offset = end;
                        // State 4: everything up to the closing delimiter is the signature text;
                        // it is stored, and state 5 ignores all later input.
                        index = buffer.IndexOfBytes(boundary);
                        if (index >= 0)
                        {
                            detachedSignature = buffer.Slice(0, index);
                            state = 5;
                        }
                    }
                    return 0;
                }
                // Non-boundary mode: a PEM wrapper, once recognized, replaces the chunk with the
                // reader's output. A complete PEM block also forces Base64 decoding and turns off
                // the Base64 sniffing.
                if (pemReader.Feed(data, offset, count))
                {
                    data = pemReader.GetOutput();
                    offset = pemReader.GetOffset();
                    count = pemReader.GetLength();
                    if (count == 0)
                    {
                        return 0;
                    }
                    if (pemReader.IsComplete() == true)
                    {
                        Log(log, 1, "INFO", "Input message PEM encoded");
                    }
                    if (base64Decoder == null && pemReader.IsComplete() == true)
                    {
                        detectBase64 = false;
                        base64Decoder = new Base64Decoder();
                    }
                }
                // The first chunk that reaches here decides whether the whole stream is Base64
                // text; later chunks are never tested.
                if (detectBase64)
                {
                    if (SecureMimeDecoder.IsTextSample(data, offset, count) == true)
                    {
                        Log(log, 1, "INFO", "Input message Base64 encoded");
                        base64Decoder = new Base64Decoder();
                    }
                    detectBase64 = false;
                }
                if (base64Decoder != null)
                {
                    data = base64Decoder.Decode(data, offset, count);
                    offset = 0;
                    count = data.Length;
                }
                // Unconsumed bytes from the previous call go first, because the decoder needs its
                // structures contiguous.
                combined = new byte[pending.Length + count];
                IoUtil.CopyRange(pending, 0, combined, 0, pending.Length);
                IoUtil.CopyRange(data, offset, combined, pending.Length, count);
                consumed = decoder.Decode(combined, 0);
                // Whatever the decoder did not consume is kept for the next call; if it consumed
                // everything, pending becomes empty.
                pending = new byte[combined.Length - consumed];
                IoUtil.CopyRange(combined, consumed, pending, 0, combined.Length - consumed);
                result = consumed;
            }
            catch (Exception ex)
            {
                // Verification exceptions pass through unchanged. Codes 447 and 304 keep their
                // codes, and anything else is reported as a malformed PKCS7 signature with code
                // 10196.
                if (ex is SmimeVerifyException)
                {
                    throw (SmimeVerifyException)ex;
                }
                if (ex is MimeSigningException)
                {
                    throw (MimeSigningException)ex;
                }
                if (ex is ArchiveException && ((ArchiveException)ex).GetCode() == 447)
                {
                    throw new SmimeAuxException(ex, 447, "Missing data.");
                }
                if (ex is ArchiveException && ((ArchiveException)ex).GetCode() == 304)
                {
                    throw new SmimeAuxException(ex, 304, ArchiveException.GetMessage(ex));
                }
                throw new SmimeAuxException(ex, 10196, "Signature is not a correct PKCS7 signature.");
            }
            return result;
        }
        /// <summary>
        /// Must be called once after the last ProcessBytes. The order matters: all content is
        /// hashed before FinishDigest closes the hashes, and the signature must be parsed before
        /// VerifySignedData reads the decoder.
        /// </summary>
        public void FinishVerification()
        {
            byte[] remaining;
            int read;
            byte[] chunk;
            SigningRequest request;
            ArchiveException archiveException;
            try
            {
                // PEM data held back waiting for an end marker is pushed through ProcessBytes so
                // it still reaches the decoder.
                remaining = pemReader.TakeOutput();
                if (remaining != null)
                {
                    ProcessBytes(remaining, 0, remaining.Length);
                }
                // Encapsulated content left in the batch buffer is hashed now as the final piece.
                // It is skipped when a detached source supplies the content instead.
                if (contentLength > 0 && detachedContentSource == null)
                {
                    this.UpdateDigests(contentBuffer, 0, contentLength);
                    host.VerifyBody(contentBuffer, 0, contentLength, true);
                }
                if (boundary.Length > 0)
                {
                    Log(log, 3, "VERIFY", "Detach message signature:  (" + detachedSignature.Length + ") " + StringHelper.ToHex(detachedSignature));
                    // The detached signature may be Base64 text or binary; DecodeSignature
                    // chooses, and the result goes to the same decoder used for non-boundary
                    // input.
                    detachedSignature = DecodeSignature(detachedSignature);
                    decoder.Parse(detachedSignature);
                }
                if (detachedContentSource != null)
                {
                    read = 0;
                    chunk = new byte[65536];
                    // Detached content is read in 64 KB chunks until ReadBuffer returns 0, each
                    // chunk hashed and passed to the host.
                    while ((read = detachedContentSource.ReadBuffer(chunk)) > 0)
                    {
                        this.UpdateDigests(chunk, 0, read);
                        host.VerifyBody(chunk, 0, read, false);
                    }
                }
                // Each FinishDigest closes its hash; absent algorithms give null. VerifySigner
                // later picks the one matching the signer's digest algorithm.
                request = VerifySignedData(decoder, reporter, FinishDigest(md5), FinishDigest(sha1), FinishDigest(sha256), FinishDigest(sha384), FinishDigest(sha512), FinishDigest(sha224));
                // The SigningRequest fields are reused as carriers: description holds the hash
                // name, content the digest, reason the capabilities, location the signature
                // algorithm and contactInfo the signing time.
                hashAlgorithmName = request.description;
                messageDigest = request.content;
                signingCertificate = request.Signer;
                smimeCapabilities = request.reason;
                signatureAlgorithmName = request.location;
                signingTime = request.contactInfo;
            }
            catch (Exception ex)
            {
                // Coded exceptions keep their code and message; anything else becomes code 10196.
                if (ex is ArchiveException)
                {
                    archiveException = (ArchiveException)ex;
                    throw new SmimeAuxException(archiveException, archiveException.GetCode(), archiveException.GetMessage());
                }
                throw new SmimeAuxException(ex, 10196, ArchiveException.GetMessage(ex));
            }
        }
        /// <summary>
        /// Verifies a signature over content supplied in one piece, independent of the streaming
        /// state (though embeddedCertificates and matchedCertificates are still updated). With
        /// isDigest true, content is already the digest and is passed for every algorithm slot;
        /// otherwise all six hashes are computed over content.
        /// </summary>
        public SigningRequest VerifyDetachedSignature(byte[] content, byte[] signature, bool isDigest)
        {
            ContentInfoDecoder signatureDecoder;
            SignedData signedData;
            ArchiveException archiveException;
            SigningRequest result;
            try
            {
                signatureDecoder = new ContentInfoDecoder(null);
                signatureDecoder.Parse(signature);
                // With no content given, a certificate carried as the signed content is used, so a
                // signature over a certificate can be checked on its own.
                if (content == null && signatureDecoder.ContentDecoder is SignedData)
                {
                    signedData = (SignedData)signatureDecoder.ContentDecoder;
                    if (signedData.ContentInfo.ContentDecoder is Certificate)
                    {
                        content = ((Certificate)signedData.ContentInfo.ContentDecoder).GetEncoded();
                    }
                }
                if (isDigest)
                {
                    result = VerifySignedData(signatureDecoder, reporter, content, content, content, content, content, content);
                }
                else
                {
                    result = VerifySignedData(signatureDecoder, reporter, Digest.ComputeHash("md5", content), Digest.ComputeHash("sha1", content), Digest.ComputeHash("sha-256", content), Digest.ComputeHash("sha-384", content), Digest.ComputeHash("sha-512", content), Digest.ComputeHash("sha-224", content));
                }
            }
            catch (Exception ex)
            {
                if (ex is ArchiveException)
                {
                    archiveException = (ArchiveException)ex;
                    throw new SmimeAuxException(archiveException, archiveException.GetCode(), archiveException.GetMessage());
                }
                throw new SmimeAuxException(ex, 10196, ArchiveException.GetMessage(ex));
            }
            return result;
        }
        /// <summary>
        /// Checks the SignedData shape and then verifies a signer. It needs a fully decoded
        /// ContentInfo, at least one SignerInfo and exactly one digest algorithm, since
        /// VerifySigner compares each signer against DigestAlgorithms item 0.
        /// </summary>
        private SigningRequest VerifySignedData(ContentInfoDecoder signatureDecoder, LogSinkBase sink, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
        {
            SignedData signedData;
            SmimeAuxException firstError;
            int index;
            if (!signatureDecoder.Decoded)
            {
                throw new SmimeAuxException(447, "No more data.");
            }
            if (!(signatureDecoder.ContentField.Value is SignedData))
            {
                throw new SmimeAuxException(10196, "Signature is not a correct PKCS7 signature.");
            }
            signedData = (SignedData)signatureDecoder.ContentField.Value;
            // Embedded certificates are collected before any signer is checked, because
            // FindCertificate and the chain step in VerifySigner search them.
            embeddedCertificates = CollectCertificates(signedData);
            if (signedData.SignerInfos.Count() <= 0)
            {
                throw new SmimeAuxException(10196, "Message was signed by multiple signers, or none.");
            }
            if (signedData.DigestAlgorithms.Count() != 1)
            {
                throw new SmimeAuxException(10196, "Signed message contained multiple message digests, or else none.");
            }
            if (tryAllSigners && sink != null)
            {
                ReportSigners(signedData);
                return new SigningRequest();
            }
            // Diagnostic logging must not block verification, so any failure while logging is
            // ignored.
            try
            {
                LogCertificates(log, "VERIFY", signedData);
                LogSignerInfos(log, "VERIFY", signedData);
            }
            catch (Exception)
            {
            }
            if (signedData.SignerInfos.Count() == 1)
            {
                return VerifySigner(signatureDecoder, 0, sink, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
            }
            // With several signers the first that verifies wins. If all fail, the error from
            // signer 0 is rethrown, so the reported reason refers to the first signer.
            firstError = null;
            for (index = 0; index < signedData.SignerInfos.Count(); index++)
            {
                try
                {
                    return VerifySigner(signatureDecoder, index, sink, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
                }
                catch (SmimeAuxException ex)
                {
                    if (index == 0)
                    {
                        firstError = ex;
                    }
                }
            }
            throw firstError;
        }
        /// <summary>
        /// Reports issuer, serial number, key identifier and, when found among the embedded
        /// certificates, the encoded certificate for each signer. A lookup error stops the loop.
        /// </summary>
        private void ReportSigners(SignedData signedData)
        {
            String issuer, serialNumber;
            // When no certificate is found for a signer, the value from the previous signer, or
            // this initial value, is reported.
            byte[] encoded = ByteConstants.DefaultKey;
            byte[] keyIdentifier;
            int index = 0;
            while (index < signedData.SignerInfos.Count())
            {
                SignerInfo signer = (SignerInfo)signedData.SignerInfos.GetItem(index);
                issuer = CertificateChainValidator2.FormatName(signer.IssuerAndSerialNumber.Issuer.Name);
                serialNumber = StringHelper.ToHex(signer.IssuerAndSerialNumber.SerialNumber.Bytes);
                keyIdentifier = signer.SubjectKeyIdentifier.Bytes;
                ArchiveException[] error;
                CertStoreSettings certificate = FindCertificate(issuer, serialNumber, keyIdentifier, embeddedCertificates, false, log, error = new ArchiveException[1]);
                if (error[0] != null)
                {
                    throw error[0];
                }
                if (certificate != null)
                {
                    encoded = certificate.GetEncoded();
                }
                if (reporter != null)
                {
                    reporter.ReportSigner(issuer, serialNumber, StringHelper.ToHex(keyIdentifier), encoded);
                }
                index++;
            }
        }
        /// <summary>
        /// Writes a structural dump of every certificate in the SignedData at log level 2; it
        /// returns at once unless the logger exists, is enabled and has level at least 2. Both
        /// plain and extended certificate entries are handled.
        /// </summary>
        public static void LogCertificates(Logger logger, String category, SignedData signedData)
        {
            int index;
            ExtendedCertificateOrCertificate entry;
            SignerInfosSet extended;
            if (logger == null || logger.GetLevel() < 2 || logger.IsEnabled() == false)
            {
                return;
            }
            Log(logger, 2, category, "Certificate count: " + signedData.Certificates.Count());
            index = 0;
            while (index < signedData.Certificates.Count())
            {
                entry = (ExtendedCertificateOrCertificate)signedData.Certificates.GetItem(index);
                Log(logger, 2, category, "-----BEGIN Certificate " + index + "-----");
                if (entry.Certificate != null)
                {
                    Log(logger, 2, category, "CertInfoType Certificate");
                    LogCertificate(logger, category, entry.Certificate);
                }
                else if (entry.ExtendedCertificate != null)
                {
                    Log(logger, 2, category, "CertInfoType ExtendedCertificate");
                    extended = entry.ExtendedCertificate;
                    Log(logger, 2, category, "CMSVersion      : " + extended.SignerInfoRecordField.Version.Value);
                    LogCertificate(logger, category, extended.SignerInfoRecordField.Certificate);
                    Log(logger, 2, category, "UnauthAttributes: " + StringHelper.ToHex(extended.SignerInfoRecordField.Attributes.Bytes));
                    Log(logger, 2, category, "SignatureAlg    : " + extended.DigestAlgorithmSetField.Algorithm.Oid + " (" + CertificateChainValidator2.SignatureAlgorithmName(extended.DigestAlgorithmSetField.Algorithm.Oid) + ")");
                    Log(logger, 2, category, "SignatureVal    : (" + extended.CertificateSetField.Bytes.Length + " bytes) " + StringHelper.ToHex(extended.CertificateSetField.Bytes));
                }
                Log(logger, 2, category, "-----END Certificate " + index + "-----");
                index++;
            }
        }
        /// <summary>
        /// Dumps the fields of one certificate at level 2, with hex for the optional unique IDs and
        /// extensions only when present.
        /// </summary>
        private static void LogCertificate(Logger logger, String category, SignerInfo2 certificate)
        {
            SignerInfoSequence tbs;
            if (logger == null || logger.GetLevel() < 2 || logger.IsEnabled() == false)
            {
                return;
            }
            tbs = certificate.SignerInfoSequence;
            Log(logger, 2, category, "Version          : " + ((VersionInteger)tbs.VersionSequence.Value).Value);
            Log(logger, 2, category, "Issuer           : " + CertificateChainValidator2.NormalizeDn(CertificateChainValidator2.FormatName(tbs.SignedAttributesField.Name)));
            Log(logger, 2, category, "SerialNumber     : " + StringHelper.ToHex(tbs.SerialNumber.Bytes));
            Log(logger, 2, category, "Subject          : " + CertificateChainValidator2.FormatName(tbs.SignatureField.Name));
            Log(logger, 2, category, "ValidityFrom     : " + tbs.SignatureAlgorithmField.Start.Format());
            Log(logger, 2, category, "ValidityTo       : " + tbs.SignatureAlgorithmField.End.Format());
            Log(logger, 2, category, "PublicKeyAlg     : " + tbs.UnsignedAttributesField.KeyAlgorithm.Algorithm.Oid + CertificateChainValidator2.GetOidName(tbs.UnsignedAttributesField.KeyAlgorithm.Algorithm.Oid));
            if (tbs.SignedAttributeSet.HasContent())
            {
                Log(logger, 2, category, "IssuerUniqueID   : " + StringHelper.ToHex(tbs.SignedAttributeSet.Bytes));
            }
            if (tbs.UnsignedAttributeSet.HasContent())
            {
                Log(logger, 2, category, "SubjectUniqueID  : " + StringHelper.ToHex(tbs.UnsignedAttributeSet.Bytes));
            }
            if (tbs.SignatureSet.HasContent())
            {
                Log(logger, 2, category, "Extensions       : " + StringHelper.ToHex(tbs.SignatureSet.Bytes));
            }
            Log(logger, 2, category, "SignatureAlg     : " + certificate.DigestAlgorithmField.Algorithm.Oid + " (" + CertificateChainValidator2.SignatureAlgorithmName(certificate.DigestAlgorithmField.Algorithm.Oid) + ")");
            Log(logger, 2, category, "SignatureVal     : (" + certificate.SignatureAlgorithmField.Bytes.Length + " bytes) " + StringHelper.ToHex(certificate.SignatureAlgorithmField.Bytes));
        }
        /// <summary>
        /// Dumps each SignerInfo at level 2. Signers that carry a subject key identifier are logged
        /// by it instead of by issuer and serial number.
        /// </summary>
        public static void LogSignerInfos(Logger logger, String category, SignedData signedData)
        {
            int index;
            SignerInfo signer;
            int attributeIndex;
            Attribute3 attribute;
            BerNode value;
            BerPrimitive digestValue;
            CipherParameters pssParameters;
            if (logger == null || logger.GetLevel() < 2 || logger.IsEnabled() == false)
            {
                return;
            }
            Log(logger, 2, category, "SignerInfo count : " + signedData.SignerInfos.Count());
            index = 0;
            while (index < signedData.SignerInfos.Count())
            {
                signer = (SignerInfo)signedData.SignerInfos.GetItem(index);
                Log(logger, 2, category, "-----BEGIN SignerInfo " + index + "-----");
                Log(logger, 2, category, "CMSVersion   : " + signer.Version.Value);
                if (signer.SubjectKeyIdentifier.Bytes.Length > 0)
                {
                    Log(logger, 2, category, "SubjectKeyIdentifier : " + StringHelper.ToHex(signer.SubjectKeyIdentifier.Bytes));
                }
                else
                {
                    Log(logger, 2, category, "Issuer       : " + CertificateChainValidator2.FormatName(signer.IssuerAndSerialNumber.Issuer.Name));
                    Log(logger, 2, category, "SerialNumber : " + StringHelper.ToHex(signer.IssuerAndSerialNumber.SerialNumber.Bytes));
                }
                Log(logger, 2, category, "DigestAlg    : " + signer.DigestAlgorithm.Algorithm.Oid + " (" + DigestHelper.GetDigestName(signer.DigestAlgorithm.Algorithm.Oid) + ")");
                if (signer.SignedAttributes.HasContent())
                {
                    attributeIndex = 0;
                    while (attributeIndex < signer.SignedAttributes.Count())
                    {
                        attribute = (Attribute3)signer.SignedAttributes.GetItem(attributeIndex);
                        value = attribute.Values.GetItem(0);
                        // The message-digest attribute value is parsed so the logged hex is the
                        // digest bytes rather than their encoding.
                        if (attribute.Type.Oid.Equals("1.2.840.113549.1.9.4"))
                        {
                            digestValue = new BerPrimitive();
                            digestValue.Parse(value.GetEncoded());
                            Log(logger, 2, category, "Signed digest: " + StringHelper.ToHex(digestValue.Bytes));
                        }
                        else
                        {
                            Log(logger, 2, category, "SignedAttr " + attributeIndex + " : (" + attribute.Type.Oid + ") " + StringHelper.ToHex(value.GetEncoded()));
                        }
                        attributeIndex++;
                    }
                }
                Log(logger, 2, category, "SignatureAlg : " + signer.SignatureAlgorithm.Algorithm.Oid + " (" + CertificateChainValidator2.SignatureAlgorithmName(signer.SignatureAlgorithm.Algorithm.Oid) + ") ");
                // For RSASSA-PSS the parameters are logged too; other algorithms have none that
                // this code reads.
                if (signer.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.10"))
                {
                    pssParameters = (CipherParameters)signer.SignatureAlgorithm.Parameters;
                    Log(logger, 2, category, "PSS sigAlgorithm:     " + pssParameters.HashAlgorithmField.Algorithm.Oid);
                    Log(logger, 2, category, "PSS maskGenAlgorithm: " + pssParameters.MaskAlgorithmField.Parameter.Algorithm.Oid);
                    Log(logger, 2, category, "PSS saltLength:       " + pssParameters.SaltLengthField.Value);
                }
                Log(logger, 2, category, "SignatureVal : (" + signer.Signature.Bytes.Length + " bytes) " + StringHelper.ToHex(signer.Signature.Bytes));
                if (signer.UnsignedAttributes.HasContent())
                {
                    Log(logger, 2, category, "UnsignedAttrs:  (" + signer.UnsignedAttributes.Bytes.Length + " bytes) " + StringHelper.ToHex(signer.UnsignedAttributes.Bytes));
                }
                Log(logger, 2, category, "-----END SignerInfo " + index + "-----");
                index++;
            }
        }
        /// <summary>
        /// Verifies one SignerInfo in order: digest algorithm agreement, an allowed signature
        /// algorithm, signer certificate lookup, optional chain validation, digest selection,
        /// signed attribute checks and the signature itself. Any failure is thrown as
        /// SmimeAuxException.
        /// </summary>
        private SigningRequest VerifySigner(ContentInfoDecoder signatureDecoder, int index, LogSinkBase sink, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
        {
            SigningRequest result;
            SignedData signedData;
            DigestAlgorithmIdentifier2 digestAlgorithm;
            SignerInfo signerInfo;
            bool isPss;
            int saltLength;
            CipherParameters pssParameters;
            byte[] serialBytes;
            String serialNumber;
            byte[] signature;
            ItemList rdns;
            String issuer;
            int rdnIndex;
            RelativeDistinguishedName rdn;
            ItemList attributes;
            int attributeIndex;
            AttributeTypeAndValue attribute;
            String attributeName, attributeValue;
            byte[] keyIdentifier;
            ArchiveException[] findError;
            CertStoreSettings signerCert;
            byte[] encodedCert;
            bool afterSigner;
            int k;
            CertStoreSettings chainCert;
            String[] chainWarning, chainError;
            ItemList chainCerts;
            uint chainResult;
            SignerInfo2 certificate;
            BerNode publicKey;
            String hashName;
            byte[] computedDigest, signedDigest, signedAttributes;
            bool digestFound;
            AttributeSetNode values;
            BerNode value;
            BerPrimitive digestValue;
            IntegerField signingTimeValue;
            Object key;
            EccKeyBlob eccKey;
            bool valid;
            ArchiveException archiveException;
            SigningRequest verified;
            try
            {
                result = new SigningRequest();
                signedData = (SignedData)signatureDecoder.ContentField.Value;
                digestAlgorithm = (DigestAlgorithmIdentifier2)signedData.DigestAlgorithms.GetItem(0);
                signerInfo = (SignerInfo)signedData.SignerInfos.GetItem(index);
                // The signer must name the same digest algorithm as the SignedData's single entry,
                // because the digest chosen below is keyed off that entry.
                if (!signerInfo.DigestAlgorithm.Algorithm.Oid.Equals(digestAlgorithm.Algorithm.Oid))
                {
                    throw new SmimeAuxException(10220, "Mismatch in message digest algorithm information.");
                }
                result.location = DigestHelper.GetSignatureName(signerInfo.SignatureAlgorithm.Algorithm.Oid);
                isPss = signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.10");
                // -1 stays as the salt length for non-PSS signatures; for PSS it comes from the
                // signer's parameters.
                saltLength = -1;
                if (isPss)
                {
                    pssParameters = (CipherParameters)signerInfo.SignatureAlgorithm.Parameters;
                    saltLength = pssParameters.SaltLengthField.Value;
                }
                else if (rejectNonPss)
                {
                    throw new ArchiveException(10192, "S/MIME message was not signed with RSASSA-PSS.");
                }
                // Only the listed RSA and ECDSA algorithm identifiers, plus PSS, are accepted; any
                // other signature algorithm is rejected before certificate lookup.
                if (!signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.1") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.4") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.5") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.11") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.12") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.13") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.113549.1.1.14") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.2.1") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.1") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.1") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.2") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.3") && !signerInfo.SignatureAlgorithm.Algorithm.Oid.Equals("1.2.840.10045.4.3.4") && !isPss)
                {
                    throw new SmimeAuxException(10220, "Message digest was encrypted with unknown algorithm: " + signerInfo.SignatureAlgorithm.Algorithm.Oid);
                }
                serialBytes = signerInfo.IssuerAndSerialNumber.SerialNumber.Bytes;
                // Uppercase hex of the signer's serial number, used in lookups and in error
                // messages.
                serialNumber = StringHelper.ToHex(serialBytes).ToUpper(CultureInfo.InvariantCulture);
                signature = signerInfo.Signature.Bytes;
                rdns = signerInfo.IssuerAndSerialNumber.Issuer.Name.Items;
                issuer = "";
                rdnIndex = 0;
                while (rdnIndex < rdns.Count)
                {
                    rdn = (RelativeDistinguishedName)rdns[rdnIndex];
                    attributes = rdn.Items;
                    attributeIndex = 0;
                    while (attributeIndex < attributes.Count)
                    {
                        attribute = (AttributeTypeAndValue)attributes[attributeIndex];
                        attributeName = attribute.Type.Oid;
                        attributeValue = "";
                        // Attribute strings are decoded by tag: 30 as UTF-16BE, 12 as UTF-8 and
                        // every other tag as Latin-1.
                        if (attribute.Value.Tag == 30)
                        {
                            attributeValue = StringHelper.Decode(attribute.Value.Bytes, "UTF-16BE");
                        }
                        else if (attribute.Value.Tag == 12)
                        {
                            attributeValue = StringHelper.DecodeUtf8(attribute.Value.Bytes);
                        }
                        else
                        {
                            attributeValue = StringHelper.DecodeLatin1(attribute.Value.Bytes);
                        }
                        // Values containing a comma are quoted so the joined issuer string keeps
                        // its ", " separators unambiguous. Example: CN "Doe, J" becomes CN="Doe,
                        // J".
                        if (attributeValue.IndexOf(",", StringComparison.Ordinal) >= 0)
                        {
                            attributeValue = "\"" + attributeValue + "\"";
                        }
                        if (CertificateChainValidator2.GetAttributeName(attributeName) != null)
                        {
                            attributeName = CertificateChainValidator2.GetAttributeName(attributeName);
                        }
                        // Every attribute of every RDN is appended in encoded order, joined by ",
                        // ", which gives the issuer string FindCertificate normalizes and
                        // compares.
                        issuer = issuer + (issuer.Length > 0 ? ", " : "") + attributeName + "=" + attributeValue;
                        attributeIndex++;
                    }
                    rdnIndex++;
                }
                keyIdentifier = signerInfo.SubjectKeyIdentifier.Bytes;
                findError = new ArchiveException[1];
                Log(log, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + signerCertificates.Count);
                // Lookup order: caller certificates (with store lookup), then the embedded
                // certificates but only when the caller supplied none, then caller certificates
                // again after reporting.
                signerCert = FindCertificate(issuer, serialNumber, keyIdentifier, signerCertificates, true, log, findError);
                if (signerCert == null && signerCertificates.Count == 0)
                {
                    Log(log, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + CertificateChainValidator2.NormalizeDn(issuer) + ")");
                    signerCert = FindCertificate(issuer, serialNumber, keyIdentifier, embeddedCertificates, false, log, findError);
                }
                // The sink is told about the signer before the missing-certificate check, so it
                // hears about a signer even when no certificate is found.
                if (sink != null)
                {
                    encodedCert = StringHelper.EncodeBase64(signerCert == null ? ByteConstants.DefaultKey : signerCert.GetRawData());
                    sink.ReportSigner(issuer, serialNumber, StringHelper.ToHex(keyIdentifier).ToUpper(CultureInfo.InvariantCulture), encodedCert);
                }
                if (signerCert == null)
                {
                    Log(log, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
                    signerCert = FindCertificate(issuer, serialNumber, keyIdentifier, signerCertificates, true, log, findError);
                }
                // The error picks the most specific cause: a store lookup failure, caller
                // certificates that did not match, embedded certificates that did not match, or no
                // certificate anywhere.
                if (signerCert == null)
                {
                    if (findError[0] != null)
                    {
                        throw findError[0];
                    }
                    if (signerCertificates != null && signerCertificates.Count > 0)
                    {
                        throw new SmimeAuxException(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    if (embeddedCertificates != null && embeddedCertificates.Count != 0)
                    {
                        throw new SmimeAuxException(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    throw new SmimeAuxException(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serialNumber + ".");
                }
                Log(log, 1, "VERIFY", "Matched Issuer      : " + CertificateChainValidator2.NormalizeDn(issuer));
                Log(log, 1, "VERIFY", "Matched SerialNumber: " + StringHelper.ToHex(signerInfo.IssuerAndSerialNumber.SerialNumber.Bytes));
                // Embedded certificates after the first one whose serial equals the signer's are
                // collected as chain candidates; those before it, and the signer itself, are not.
                afterSigner = false;
                k = 0;
                while (k < embeddedCertificates.Count)
                {
                    chainCert = (CertStoreSettings)embeddedCertificates[k];
                    if (afterSigner)
                    {
                        matchedCertificates.Add(chainCert);
                    }
                    if (chainCert.GetSerialNumber().Equals(signerCert.GetSerialNumber()))
                    {
                        afterSigner = true;
                    }
                    k++;
                }
                if (validateChain == true)
                {
                    chainWarning = new String[1];
                    chainError = new String[1];
                    chainCerts = new ItemList();
                    k = 0;
                    while (k < matchedCertificates.Count)
                    {
                        chainCerts.Add(StringHelper.ToBase64String(((CertStoreSettings)matchedCertificates[k]).ExportBytes()));
                        k++;
                    }
                    // The chain step passes the candidates as Base64 strings. A warning goes to
                    // the sink as code 280, and any result other than NoError fails with code 280.
                    chainResult = CertificateChainValidator2.VerifyChain(signerCert, chainCerts, "", "", 0, null, null, chainWarning, chainError);
                    if (sink != null && !StringHelper.IsNullOrEmpty(chainWarning[0]))
                    {
                        sink.Warn(280, chainWarning[0]);
                    }
                    if (chainResult != QuicErrorNames.NoError)
                    {
                        throw new ArchiveException(280, chainError[0]);
                    }
                }
                certificate = new SignerInfo2();
                certificate.Parse(signerCert.GetRawData());
                publicKey = certificate.SignerInfoSequence.UnsignedAttributesField.PublicKey;
                // The hash name chosen from the digest algorithm selects which precomputed digest
                // is used. If that hash was never computed (micalg named another), the digest is
                // null and the comparison below fails.
                hashName = DigestHelper.GetHashName(digestAlgorithm.Algorithm.Oid);
                if (hashName.Equals("md5"))
                {
                    result.description = "md5";
                    result.content = md5Digest;
                }
                else if (hashName.Equals("sha1"))
                {
                    result.description = "sha1";
                    result.content = sha1Digest;
                }
                else if (hashName.Equals("sha256"))
                {
                    result.description = "sha-256";
                    result.content = sha256Digest;
                }
                else if (hashName.Equals("sha384"))
                {
                    result.description = "sha-384";
                    result.content = sha384Digest;
                }
                else if (hashName.Equals("sha512"))
                {
                    result.description = "sha-512";
                    result.content = sha512Digest;
                }
                else if (hashName.Equals("sha224"))
                {
                    result.description = "sha-224";
                    result.content = sha224Digest;
                }
                else
                {
                    throw new SmimeAuxException(10196, "Unsupported hash algorithm: " + digestAlgorithm.Algorithm.Oid);
                }
                computedDigest = StringHelper.CopyBytes(result.content);
                Log(log, 2, "VERIFY", "Computed hash: " + StringHelper.ToHex(computedDigest));
                signedDigest = null;
                // Without signed attributes the signature covers the content digest directly. With
                // them it covers the hash of the attributes, and the content digest must appear as
                // the message-digest attribute.
                if (!signerInfo.SignedAttributes.Present)
                {
                    signedDigest = computedDigest;
                }
                else
                {
                    signedAttributes = signerInfo.SignedAttributes.GetEncoded();
                    // The attributes are hashed re-tagged as a DER SET (0x31, decimal 49) rather
                    // than with the implicit tag they carry in the SignerInfo, which is what CMS
                    // signs.
                    signedAttributes[0] = 49;
                    signedDigest = HashAttributes(signedAttributes, digestAlgorithm.Algorithm.Oid);
                    digestFound = false;
                    k = 0;
                    while (k < signerInfo.SignedAttributes.Count())
                    {
                        if (((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Type.Oid.Equals("1.2.840.113549.1.9.4"))
                        {
                            values = ((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Values;
                            // The message-digest attribute must hold exactly one value, and it
                            // must equal the computed digest byte for byte.
                            if (values.Count() != 1)
                            {
                                throw new SmimeAuxException(10196, "Could not find Message Digest in authenticatedAttributes.");
                            }
                            value = values.GetItem(0);
                            digestValue = new BerPrimitive();
                            digestValue.Parse(value.GetEncoded());
                            if (!BytesEqual(digestValue.Bytes, computedDigest))
                            {
                                throw new SmimeAuxException(10196, "Message digest mismatch in signature.");
                            }
                            digestFound = true;
                        }
                        else if (((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Type.Oid.Equals("1.2.840.113549.1.9.15"))
                        {
                            values = ((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Values;
                            if (values.Count() >= 1)
                            {
                                value = values.GetItem(0);
                                result.reason = ParseCapabilities(value.Bytes);
                            }
                        }
                        else if (((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Type.Oid.Equals("1.2.840.113549.1.9.5"))
                        {
                            values = ((Attribute3)signerInfo.SignedAttributes.GetItem(k)).Values;
                            if (values.Count() >= 1)
                            {
                                value = values.GetItem(0);
                                signingTimeValue = new IntegerField();
                                signingTimeValue.Parse(value.GetEncoded());
                                // A signing time that fails to format is only a warning (code
                                // 10192) and leaves the time empty; verification continues.
                                try
                                {
                                    result.contactInfo = signingTimeValue.Format();
                                }
                                catch (ArchiveException ex)
                                {
                                    if (sink != null)
                                    {
                                        sink.Warn(10192, ex.GetMessage());
                                    }
                                    Log(log, 1, "VERIFY", ex.GetMessage());
                                }
                            }
                        }
                        k++;
                    }
                    if (!digestFound)
                    {
                        throw new SmimeAuxException(10196, "Unable to find message digest in signature.");
                    }
                }
                key = null;
                // Key type 3 from the certificate's key algorithm builds an ECC key whose curve
                // comes from the algorithm parameters; anything else is read as an RSA modulus and
                // exponent.
                if (CertificateChainValidator2.GetKeyType(certificate.SignerInfoSequence.UnsignedAttributesField.KeyAlgorithm.Algorithm.Oid) == 3)
                {
                    eccKey = new EccKeyBlob();
                    eccKey.SetCurve(((BerNull)certificate.SignerInfoSequence.UnsignedAttributesField.KeyAlgorithm.Parameters).Oid);
                    eccKey.Parse(publicKey.Bytes);
                    key = eccKey;
                }
                else
                {
                    key = new RSAParameters()
                    {
                        Exponent = ((RsaPublicKeySequence)publicKey).ExponentField.Bytes,
                        Modulus = ((RsaPublicKeySequence)publicKey).ModulusField.Bytes,
                    };
                }
                // If verification with the final flag true fails, it is tried once more with false
                // before the signature is rejected.
                valid = ArrayUtil.VerifySignature(key, signature, signedDigest, hashName, isPss, hashName, saltLength, true);
                if (!valid)
                {
                    valid = ArrayUtil.VerifySignature(key, signature, signedDigest, hashName, isPss, hashName, saltLength, false);
                }
                if (!valid)
                {
                    throw new SmimeAuxException(10196, "Signature is not valid!");
                }
                result.Signer = signerCert;
                Log(log, 2, "VERIFY", "Matched SignerInfo index: " + index);
                verified = result;
            }
            catch (Exception ex)
            {
                if (ex is ArchiveException)
                {
                    archiveException = (ArchiveException)ex;
                    throw new SmimeAuxException(archiveException, archiveException.GetCode(), archiveException.GetMessage());
                }
                throw new SmimeAuxException(ex, 10196, ArchiveException.GetMessage(ex));
            }
            return verified;
        }
        /// <summary>
        /// Builds CertStoreSettings objects from every certificate entry, taking the inner
        /// certificate of extended entries. Empty entries are skipped with a warning when a
        /// reporter exists.
        /// </summary>
        private ItemList CollectCertificates(SignedData signedData)
        {
            ItemList certificates = new ItemList();
            int index = 0;
            while (index < signedData.Certificates.Count())
            {
                ExtendedCertificateOrCertificate entry = (ExtendedCertificateOrCertificate)signedData.Certificates.GetItem(index);
                if (entry.Certificate != null)
                {
                    certificates.Add(new CertStoreSettings(entry.Certificate.GetEncoded()));
                }
                else if (entry.ExtendedCertificate != null)
                {
                    certificates.Add(new CertStoreSettings(entry.ExtendedCertificate.SignerInfoRecordField.Certificate.GetEncoded()));
                }
                else if (reporter != null)
                {
                    reporter.Warn(10196, "Signed content contained an empty certificate.");
                }
                index++;
            }
            ItemList result = certificates;
            return result;
        }
        /// <summary>
        /// Returns the first candidate matching by normalized issuer plus serial number, or by
        /// subject key identifier when one is given. With allowStoreLookup, a "*" subject candidate
        /// is loaded from its store instead. Null or empty candidates give null, and a store
        /// failure is reported through error[0] with a null return.
        /// </summary>
        private CertStoreSettings FindCertificate(String issuer, String serialNumber, byte[] keyIdentifier, ItemList candidates, bool allowStoreLookup, Logger logger, ArchiveException[] error)
        {
            CertStoreSettings match;
            int index;
            CertStoreSettings candidate;
            TextBuilder text;
            String candidateSerial;
            CertStoreSettings result;
            if (candidates == null || candidates.Count == 0)
            {
                return null;
            }
            match = null;
            issuer = CertificateChainValidator2.NormalizeDn(issuer);
            for (index = 0; index < candidates.Count; index++)
            {
                candidate = (CertStoreSettings)candidates[index];
                if (logger != null && logger.GetLevel() >= 2 && logger.IsEnabled())
                {
                    text = new TextBuilder();
                    text.AppendFormat("SignerCert issuer: %s, serialNumber: %s\r\n", CertificateChainValidator2.NormalizeDn(candidate.GetIssuer()), candidate.GetSerialNumber());
                    text.AppendFormatted("SignerInfo issuer: %s, serialNumber: %s", CertificateChainValidator2.NormalizeDn(issuer), serialNumber);
                    Log(logger, 2, "VERIFY", text.GetText());
                }
                candidateSerial = candidate.GetSerialNumber();
                // An odd-length hex serial gets a leading zero so FromHex sees whole bytes.
                // Example: "ABC" becomes "0ABC", which is two bytes.
                candidateSerial = candidateSerial.Length % 2 == 1 ? "0" + candidateSerial : candidateSerial;
                // Serial numbers are compared as byte values through SerialNumbersEqual, not as
                // strings, so the two hex forms need not match exactly.
                if (candidate != null && ((CertificateChainValidator2.NormalizeDn(candidate.GetIssuer()).Equals(issuer) && CertificateChainValidator2.SerialNumbersEqual(StringHelper.FromHex(serialNumber), StringHelper.FromHex(candidateSerial))) || (keyIdentifier != null && keyIdentifier.Length > 0 && BytesEqual(candidate.GetSubjectKeyId(), keyIdentifier))))
                {
                    match = candidate;
                    break;
                }
            }
            if (allowStoreLookup == true && match == null)
            {
                for (index = 0; index < candidates.Count; index++)
                {
                    candidate = (CertStoreSettings)candidates[index];
                    // The first wildcard candidate is loaded with the signer's issuer and serial
                    // and returned as the match, which mutates that caller-supplied entry.
                    if (candidate != null && candidate.GetSubject().Equals("*"))
                    {
                        try
                        {
                            candidate.Load(issuer, serialNumber);
                        }
                        catch (Exception)
                        {
                            error[0] = new SmimeAuxException(10201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serialNumber + ".");
                            return null;
                        }
                        match = candidate;
                        break;
                    }
                }
            }
            result = match;
            return result;
        }
        /// <summary>
        /// Turns the capabilities attribute into a comma-joined list of unique algorithm names. It
        /// reads back-to-back elements, taking the leading object identifier of each. Example:
        /// elements naming A, B, A yield "A,B".
        /// </summary>
        private static String ParseCapabilities(byte[] data)
        {
            ItemList names = new ItemList();
            while (data.Length > 0)
            {
                BerWriter reader = new BerWriter(data);
                reader.ReadHeader();
                byte[] element, rest;
                String oid, name;
                bool exists;
                int index;
                // Parsing stops at the first element whose tag lacks the 0x10 bit that SEQUENCE
                // (0x30) has, or whose declared length runs past the data, so trailing garbage is
                // ignored.
                if ((reader.GetTag() & 0x10) != 0x10 || reader.GetHeaderLength() + reader.GetContentLength() > data.Length)
                {
                    break;
                }
                element = new byte[reader.GetHeaderLength() + reader.GetContentLength()];
                rest = new byte[data.Length - element.Length];
                IoUtil.CopyRange(data, 0, element, 0, element.Length);
                IoUtil.CopyRange(data, element.Length, rest, 0, rest.Length);
                data = rest;
                reader = new BerWriter(element);
                reader.ReadSequenceStart();
                oid = reader.ReadObjectIdentifier();
                name = CertificateChainValidator2.GetOidName(oid);
                exists = false;
                for (index = 0; index < names.Count; index++)
                {
                    if (names[index].Equals(name))
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    names.Add(name);
                }
            }
            String text = "";
            for (int index = 0; index < names.Count; index++)
            {
                if (index == 0)
                {
                    text = text + names[index];
                }
                else
                {
                    text = text + "," + names[index];
                }
            }
            String result = text;
            return result;
        }
        /// <summary>
        /// Hashes encapsulated content in batches. Bytes accumulate in contentBuffer until a batch
        /// would reach 65536 bytes; then the held bytes plus the new ones are hashed and sent as
        /// one block. Example: 65000 held plus 600 new is 65600, so all 65600 are processed and the
        /// count resets to 0.
        /// </summary>
        public void BufferEncapsulatedContent(byte[] data, int offset, int count)
        {
            byte[] combined;
            if (contentLength + count >= contentBuffer.Length)
            {
                combined = new byte[contentLength + count];
                IoUtil.CopyRange(contentBuffer, 0, combined, 0, contentLength);
                IoUtil.CopyRange(data, offset, combined, contentLength, count);
                this.UpdateDigests(combined, 0, combined.Length);
                if (log != null && log.GetLevel() >= 3)
                {
                    Log(log, 3, "VERIFY", "Encapsulated content : " + StringHelper.ToHex(combined));
                }
                host.VerifyBody(combined, 0, combined.Length, false);
                contentLength = 0;
            }
            else
            {
                IoUtil.CopyRange(data, offset, contentBuffer, contentLength, count);
                contentLength += count;
            }
        }
        /// <summary>
        /// Takes micalg and boundary from the first Content-Type fields that provide them; each
        /// value is set only once and the scan stops when both are known. Fields without parameters
        /// after a ';' contribute nothing.
        /// </summary>
        private void ParseContentType(String headers, String[] micAlgorithm, String[] boundaryValue)
        {
            micAlgorithm[0] = boundaryValue[0] = "";
            ItemList fields = new ItemList();
            HeaderBlock.ParseHeaders(fields, headers);
            for (int index = 0; index < fields.Count; index++)
            {
                FtpCommand field = (FtpCommand)fields[index];
                if (!field.VerbMatches("Content-Type"))
                {
                    continue;
                }
                if (micAlgorithm[0].Length <= 0 || boundaryValue[0].Length <= 0)
                {
                    String value = field.GetText();
                    int separator = value.IndexOf(';');
                    if (separator > 0)
                    {
                        ItemList parameters = MlstFact.ParseFacts(StringHelper.Substring(value, separator + 1).Trim());
                        if (micAlgorithm[0].Length <= 0)
                        {
                            micAlgorithm[0] = MlstFact.FindFactValue(parameters, "micalg");
                        }
                        if (boundaryValue[0].Length <= 0)
                        {
                            boundaryValue[0] = MlstFact.FindFactValue(parameters, "boundary");
                        }
                    }
                }
                if (micAlgorithm[0].Length > 0 && boundaryValue[0].Length > 0)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Byte-by-byte equality: two nulls are equal, one null is not, and different lengths are
        /// unequal.
        /// </summary>
        public static bool BytesEqual(byte[] first, byte[] second)
        {
            int index;
            if (first == null && second == null)
            {
                return true;
            }
            if (first == null || second == null)
            {
                return false;
            }
            if (first.Length != second.Length)
            {
                return false;
            }
            for (index = 0; index != first.Length; index++)
            {
                if (first[index] != second[index])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Hashes the re-tagged signed attributes with the algorithm named by the OID; a
        /// CryptographicException becomes an ArchiveException.
        /// </summary>
        private static byte[] HashAttributes(byte[] data, String algorithmOid)
        {
            try
            {
                return Digest.ComputeHash(DigestHelper.GetDigestName(algorithmOid), data);
            }
            catch (CryptographicException ex)
            {
                throw new ArchiveException(ex);
            }
        }
        /// <summary>
        /// Treats the signature as Base64 text only if the first 5000 bytes (or all, if fewer) hold
        /// only tab, LF, CR, space or ASCII '+' through 'z'. Any other byte means binary DER, which
        /// is returned as a copy.
        /// </summary>
        private static byte[] DecodeSignature(byte[] data)
        {
            int limit = 5000;
            int index;
            if (data.Length < 5000)
            {
                limit = data.Length;
            }
            for (index = 0; index < limit; index++)
            {
                if ((data[index] < 43 && data[index] != 32 && data[index] != 13 && data[index] != 10 && data[index] != 9) || data[index] > 122)
                {
                    return StringHelper.CopyBytes(data);
                }
            }
            return StringHelper.DecodeBase64(data);
        }
        private void UpdateDigests(byte[] data)
        {
            this.UpdateDigests(data, 0, data.Length);
        }
        /// <summary>
        /// Feeds the same bytes to every hash that exists, so all running digests always cover
        /// identical content; any failure becomes code 10220.
        /// </summary>
        private void UpdateDigests(byte[] data, int offset, int count)
        {
            try
            {
                if (md5 != null)
                {
                    md5.TransformBlock(data, offset, count, data, offset);
                }
                if (sha1 != null)
                {
                    sha1.TransformBlock(data, offset, count, data, offset);
                }
                if (sha256 != null)
                {
                    sha256.TransformBlock(data, offset, count, data, offset);
                }
                if (sha384 != null)
                {
                    sha384.TransformBlock(data, offset, count, data, offset);
                }
                if (sha512 != null)
                {
                    sha512.TransformBlock(data, offset, count, data, offset);
                }
                if (sha224 != null)
                {
                    sha224.TransformBlock(data, offset, count, data, offset);
                }
            }
            catch (Exception)
            {
                throw new ArchiveException(10220, "Unable to calculate message digest.");
            }
        }
        /// <summary>
        /// Closes a hash with an empty final block and reads its value. A null algorithm gives
        /// null, and the hash cannot accept more data afterwards.
        /// </summary>
        private byte[] FinishDigest(HashAlgorithm algorithm)
        {
            byte[] empty, result;
            if (algorithm == null)
            {
                result = null;
            }
            else
            {
                try
                {
                    empty = new byte[0];
                    algorithm.TransformFinalBlock(empty, 0, 0);
                }
                catch (Exception)
                {
                    throw new ArchiveException(10220, "Unable to calculate message digest.");
                }
                result = ArrayUtil.GetHashValue(algorithm);
            }
            return result;
        }
        /// <summary>
        /// Rewrites line endings before hashing. The first pass turns every LF into
        /// HeaderDelimiter; the second collapses the 13,13,10 run that an existing CR LF pair
        /// becomes, so each line ends up with one delimiter. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static byte[] CanonicalizeLineEndings(byte[] data)
        {
            ByteBuffer text;
            byte[] doubleReturn, result;
            if (data == null || data.Length <= 0)
            {
                result = data;
            }
            else
            {
                text = new ByteBuffer();
                text.AssignBytes(data);
                text.ReplaceAll(ByteConstants.LineFeed, ByteConstants.HeaderDelimiter);
                doubleReturn = new byte[3];
                doubleReturn[0] = (byte)13;
                doubleReturn[1] = (byte)13;
                doubleReturn[2] = (byte)10;
                text.ReplaceAll(doubleReturn, ByteConstants.HeaderDelimiter);
                result = text.ToArray();
            }
            return result;
        }
        /// <summary>
        /// Writes only when a logger exists, is enabled and its level is at least the message
        /// level, so the static log helpers above stay cheap when logging is off.
        /// </summary>
        private static void Log(Logger logger, int level, String category, String message)
        {
            if (logger == null || logger.GetLevel() < level || logger.IsEnabled() == false)
            {
                return;
            }
            logger.Write(level, message, category);
        }
    }
}
