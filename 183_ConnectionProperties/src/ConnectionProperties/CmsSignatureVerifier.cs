/*
 * Verifies S/MIME and PKCS#7 signed messages. The input arrives either as multipart/signed MIME
 * with a detached signature or as a PEM, Base64 or binary encapsulated structure. The constructor
 * reads micalg and boundary from the headers and creates the hash objects. ProcessData is then fed
 * successive blocks, and every byte of signed content passes through UpdateDigests and on to the
 * sink. Complete flushes any buffered content and the detached signature, finishes the digests and
 * runs Verify. Verify chooses a SignerInfo, finds its certificate, checks signed attributes and
 * the raw signature, and stores the outcome in fields that the getters return.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    ///      Verifies the signature of S/MIME signed data.
    /// </summary>
    internal sealed class CmsSignatureVerifier : CmsStreamBase
    {
        /// <summary>
        /// Chains to the full constructor with p_computeAllDigests false, so a micalg parameter in
        /// the headers limits hashing to that one algorithm.
        /// </summary>
        internal CmsSignatureVerifier(IMimeContext p_host, ISmimeSink p_sink, ObjectList p_signerCerts, string p_headers)
            : this(p_host, p_sink, p_signerCerts, p_headers, false) {  }

        /// <summary>
        /// Receives every piece of signed content, in the order it was hashed, through
        /// ProcessVerifyStage.
        /// </summary>
        private ISmimeSink           m_sink                 = null;
        /// <summary>
        /// Parser state for the signature structure; it keeps a reference to this verifier, and
        /// ProcessData and Complete both feed it.
        /// </summary>
        private Pkcs7ContentInfo     m_contentInfo          = null;
        /// <summary>
        /// Encapsulated bytes that m_contentInfo.hW has not consumed yet; they are put in front of
        /// the next block.
        /// </summary>
        private byte[]               m_pending              = new byte[0];
        /// <summary>
        /// Digest chosen by Verify for the signer's digest algorithm; it stays empty until Complete
        /// succeeds.
        /// </summary>
        private byte[]               m_contentDigest        = new byte[0];
        /// <summary>
        /// Raw bytes of the detached signature part, collected in MIME state 4 and replaced by
        /// DecodeSignature in Complete.
        /// </summary>
        private byte[]               m_detachedSignature    = new byte[0];
        /// <summary>
        /// The boundary from the Content-Type header with "--" in front; a non-empty value switches
        /// ProcessData to the multipart/signed path.
        /// </summary>
        private byte[]               m_MimeHeaderBoundary   = new byte[0];
        private Certificate          m_signerCert           = null;
        /// <summary>
        /// Caller-supplied certificates; a "*" entry makes FindSignerCertificate look the
        /// certificate up with D.
        /// </summary>
        private ObjectList           m_signerCerts          = null;
        /// <summary>
        /// Certificates embedded in the signed data, rebuilt by GetCertificates on every Verify
        /// call.
        /// </summary>
        private ObjectList           m_messageCerts         = null;
        // hash algorithms
        private HashAlgorithm        m_md5                  = null;
        /// <summary>
        /// Each hash field stays null unless the constructor creates it; UpdateDigests skips null
        /// hashes and FinishDigest returns null for them.
        /// </summary>
        private HashAlgorithm        m_sha1                 = null;
        private HashAlgorithm        m_sha256               = null;
        private HashAlgorithm        m_sha384               = null;
        private HashAlgorithm        m_sha512               = null;
        private HashAlgorithm        m_sha224               = null;

        /// <summary>
        /// Holds MIME input between blocks so that a boundary or a header terminator split across
        /// two blocks is still found.
        /// </summary>
        private ByteBuffer           m_buffer               = new ByteBuffer();
        /// <summary>
        /// MIME parsing state: 0 looks for the first boundary, 1 reads optional part headers, 2
        /// hashes the signed content, 3 skips the signature part's headers, 4 collects the
        /// signature, and 5 means finished.
        /// </summary>
        private int                  m_state                = 0;
        /// <summary>
        /// Certificates that come after the signer's own certificate in the message's certificate
        /// list. VerifySigner appends to this list and never clears it, and GetMatchedSigners
        /// returns it.
        /// </summary>
        private ObjectList           m_followingCerts       = new ObjectList();
        /// <summary>
        /// True only until the first non-MIME block has been examined, so the text test runs once.
        /// </summary>
        private bool                 m_detectEncoding       = true;
        /// <summary>
        /// When non-null, every later non-MIME block is Base64 decoded before parsing.
        /// </summary>
        private Base64Decoder        m_base64               = null;
        private PemBlockReader       m_pem                  = new PemBlockReader();
        /// <summary>
        /// Number of bytes of encapsulated content buffered in m_content but not yet hashed.
        /// </summary>
        private int                  m_contentLength        = 0;
        /// <summary>
        /// Fixed 64 KB buffer for encapsulated content; AppendContent flushes instead of growing
        /// it.
        /// </summary>
        private byte[]               m_content              = new byte[65536];
        private string               m_digestAlgorithm      = "";
        /// <summary>
        /// Comma-separated names built by ListCapabilities from the capabilities attribute;
        /// GetSignerName returns this value.
        /// </summary>
        private string               m_capabilities         = "";
        private string               m_signingTime          = "";
        private bool                 m_canonicalize         = false;
        /// <summary>
        /// When set, VerifySigner rejects any signer whose signature algorithm is not RSASSA-PSS.
        /// </summary>
        private bool                 m_requireRsaPss        = false;
        private bool                 m_verboseLogging       = false;
        private bool                 m_validateChain        = false;
        private string               m_signatureAlgorithm   = "";
        private IMimeContext         m_host                 = null;
        /// <summary>
        /// When set, Complete reads the signed content from this stream after the signature has
        /// been parsed, and the content buffered in m_content is not flushed in Complete.
        /// </summary>
        private BodyStream           m_input                = null;
        private ILogger              m_logger               = null;

        /// <summary>
        /// Constructs a verifier for the signed message described by the given headers.
        /// </summary>
        /// <param name="p_host">Receives information about the signers.</param>
        /// <param name="p_sink">Receives the signed content.</param>
        /// <param name="p_signerCerts">Certificates to match against the signature.</param>
        /// <param name="p_headers">The headers of the message.</param>
        /// <param name="p_computeAllDigests">When true, the micalg parameter is ignored.</param>
        internal CmsSignatureVerifier( IMimeContext p_host
            ,  ISmimeSink p_sink
            ,  ObjectList p_signerCerts
            ,  string p_headers
            , bool p_computeAllDigests)
        {
            // m_logger is still null here because SetLogger can only be called later, so the trace
            // calls in this constructor never write anything.
            m_host = p_host;
            m_sink = p_sink;
            m_signerCerts = p_signerCerts;
            m_contentInfo = new Pkcs7ContentInfo(this);
            try
            {
                // Single-element arrays act as out parameters for GetMicAlgAndBoundary.
                string[] BoundaryString = new string[1] {""};
                string[] Algorithmstrings = new string[1] {""};

                GetMicAlgAndBoundary(
                      p_headers
                    , Algorithmstrings
                    , BoundaryString);

                // A boundary is only present for multipart/signed input; without one, ProcessData
                // treats the input as an encapsulated structure.
                if (BoundaryString[0] != null && BoundaryString[0].Length > 0)
                {
                    this.m_MimeHeaderBoundary = StringUtil.nx("--" + BoundaryString[0]);
                    RaiseTraceData(m_logger, 1, "VERIFY", "Input message boundary: " + BoundaryString[0]);
                }

                // Clearing micalg forces the final else branch, which creates every hash, so any
                // digest algorithm named later by the SignerInfo can be matched.
                if (p_computeAllDigests)
                {
                    Algorithmstrings[0] = "";
                }

                // The tests accept both the hyphenated and the plain spelling, so "sha-256" and
                // "sha256" select the same hash.
                if (StringUtil.DP(Algorithmstrings[0], "sha1") || StringUtil.DP(Algorithmstrings[0], "sha-1"))
                {
                    this.m_sha1 = BlobHelper.U("sha1");
                }
                else if (StringUtil.DP(Algorithmstrings[0], "md5"))
                {
                    m_md5 = BlobHelper.U("md5");
                }
                else if (StringUtil.DP(Algorithmstrings[0], "sha-256") || StringUtil.DP(Algorithmstrings[0], "sha256"))
                {
                    m_sha256 = BlobHelper.U("sha-256");
                }
                else if (StringUtil.DP(Algorithmstrings[0], "sha-384") || StringUtil.DP(Algorithmstrings[0], "sha384"))
                {
                    m_sha384 = BlobHelper.U("sha-384");
                }
                else if (StringUtil.DP(Algorithmstrings[0], "sha-512") || StringUtil.DP(Algorithmstrings[0], "sha512"))
                {
                    m_sha512 = BlobHelper.U("sha-512");
                }
                else if (StringUtil.DP(Algorithmstrings[0], "sha-224") || StringUtil.DP(Algorithmstrings[0], "sha224"))
                {
                    m_sha224 = BlobHelper.U("sha-224");
                }
                else
                {
                    // SHA-1, SHA-256, SHA-384 and SHA-512 must all be created; if one fails, the
                    // CryptographicException ends construction.
                    this.m_sha1 = BlobHelper.U("sha1");
                    try
                    {
                        // MD5 and SHA-224 may be unavailable on the platform; those fields then
                        // stay null and FinishDigest hands Verify null for them.
                        m_md5 = BlobHelper.U("md5");
                    }
                    catch (Exception)
                    {
                        //
                        //  Ok, we couldn't make this one
                        //
                    }
                    m_sha256 = BlobHelper.U("sha-256");
                    m_sha384 = BlobHelper.U("sha-384");
                    m_sha512 = BlobHelper.U("sha-512");

                    try
                    {
                        m_sha224 = BlobHelper.U("sha-224");
                    }
                    catch (Exception)
                    {
                        //
                        //  Ok, we couldn't make this one
                        //
                    }
                }
            }
            catch (CryptographicException e)
            {
                // Only CryptographicException is translated here; any other exception from the
                // setup passes through unchanged.
                throw new PgpException(10220, e.Message);
            }
        }

        public byte[] GetContentDigest()
        {
            return m_contentDigest;
        }

        public Certificate GetSignerCertificate()
        {
            return m_signerCert;
        }

        public void SetSignerCerts(ObjectList p_certs)
        {
            m_signerCerts = p_certs;
        }

        public ObjectList GetMatchedSigners()
        {
            // The returned list is built up by VerifySigner and keeps growing across verifications
            // on the same instance.
            return m_followingCerts;
        }

        public string GetDigestAlgorithmName()
        {
            return m_digestAlgorithm;
        }

        public string GetSignatureAlgorithmName()
        {
            return m_signatureAlgorithm;
        }

        /// <summary>
        /// Returns the capabilities list produced by ListCapabilities, not a name taken from a
        /// certificate.
        /// </summary>
        public string GetSignerName()
        {
            return m_capabilities;
        }

        public string GetSigningTime()
        {
            return m_signingTime;
        }

        public void SetCanonicalizeLineEndings(bool p_value)
        {
            m_canonicalize = p_value;
        }

        public void SetRequireRsaPss(bool p_value)
        {
            m_requireRsaPss = p_value;
        }

        public void SetInputReader(BodyStream p_input)
        {
            m_input = p_input;
        }

        public void SetLogger(ILogger p_logger)
        {
            m_logger = p_logger;
        }

        public void SetVerboseLogging(bool p_value)
        {
            m_verboseLogging = p_value;
        }

        public void SetValidateChain(bool p_value)
        {
            m_validateChain = p_value;
        }

        /// <summary>
        /// Processes a block of the incoming message.
        /// </summary>
        /// <returns>The number of bytes consumed by the signature parser.</returns>
        public int ProcessData(byte[] p_buffer, int p_offset, int p_count)
        {
            // In MIME mode the method always returns 0, because everything is buffered in
            // m_buffer. In encapsulated mode it returns how many bytes of the combined
            // pending-plus-new data were parsed.
            try
            {
                if (m_MimeHeaderBoundary.Length > 0)
                {
                    // The state blocks below run in sequence within one call; after the first
                    // append p_offset equals end, so later appends in the same call add nothing.
                    int index = 0;
                    int end = p_offset + p_count;

                    if (m_state == 0)
                    {
                        m_buffer.AppendRange(p_buffer, p_offset, end);
                        p_offset = end;
                        index = m_buffer.IndexOf(m_MimeHeaderBoundary);
                        if (index < 0)
                        {
                            return 0;
                        }
                        // Drops everything up to the end of the opening boundary marker, plus two
                        // more bytes past it. For a boundary "--b1" found at index 10, bytes 0
                        // through 15 are removed.
                        m_buffer.RemoveRange(0, index + m_MimeHeaderBoundary.Length + 2);
                        m_state = 1;
                    }

                    if (m_state == 1)
                    {
                        m_buffer.AppendRange(p_buffer, p_offset, end);
                        p_offset = end;
                        index = m_buffer.IndexOf(ConfigurableBase.DoubleCrLfBytes);
                        if (index < 0)
                        {
                            // While no header terminator has been seen, if the buffered bytes
                            // already fail the header check, the part is treated as having no
                            // headers and its bytes go straight to content hashing.
                            if (!SmimeProcessor.IsValidHeaderBlock(m_buffer.ToArray(), false))
                            {
                                m_state = 2;
                            }
                            return 0;
                        }
                        // Headers are kept only if they form a valid block and end before the next
                        // boundary. They are hashed and sent to the sink as signed content,
                        // because part headers belong to the signed data.
                        if (SmimeProcessor.IsValidHeaderBlock(m_buffer.ToArray(), true) && ByteBuffer.IndexOf(m_buffer.ToArray(), m_MimeHeaderBoundary) >= index)
                        {
                            byte[] headers = m_buffer.Slice(0, index + ConfigurableBase.DoubleCrLfBytes.Length);
                            m_buffer.RemoveRange(0, index + ConfigurableBase.DoubleCrLfBytes.Length);
                            UpdateDigests(headers);
                            m_sink.ProcessVerifyStage(headers, 0, headers.Length, false);
                        }
                        m_state = 2;
                    }

                    if (m_state == 2)
                    {
                        m_buffer.AppendRange(p_buffer, p_offset, end);
                        p_offset = end;
                        index = m_buffer.IndexOf(m_MimeHeaderBoundary);
                        if (index < 0)
                        {
                            // Keeps back the last boundary-length-plus-two bytes so that a
                            // boundary arriving across two blocks is never hashed as content. With
                            // "--b1" (4 bytes), all but the final 6 buffered bytes are released.
                            if (m_buffer.GetLength() > m_MimeHeaderBoundary.Length + 2)
                            {
                                // The count removed from m_buffer is taken before normalisation,
                                // because normalising can change the length of the part.
                                byte[] part = m_buffer.Slice(0, m_buffer.GetLength() - (m_MimeHeaderBoundary.Length + 2));
                                int consumed = part.Length;
                                if (m_canonicalize)
                                {
                                    part = NormalizeLineEndings(part);
                                }
                                UpdateDigests(part);
                                m_buffer.RemoveRange(0, consumed);
                                m_sink.ProcessVerifyStage(part, 0, part.Length, false);
                            }
                            return 0;
                        }
                        // The two bytes just before the boundary are left out of the hash. When
                        // the boundary begins within the first two bytes, nothing is emitted
                        // before moving on.
                        if (index > 1)
                        {
                            byte[] part = m_buffer.Slice(0, index - 2);
                            if (m_canonicalize)
                            {
                                part = NormalizeLineEndings(part);
                            }
                            UpdateDigests(part);
                            m_buffer.RemoveRange(0, index + m_MimeHeaderBoundary.Length + 2);
                            // Passes true only here, for the final piece of MIME signed content.
                            m_sink.ProcessVerifyStage(part, 0, part.Length, true);
                        }
                        m_state = 3;
                    }

                    if (m_state == 3)
                    {
                        m_buffer.AppendRange(p_buffer, p_offset, end);
                        p_offset = end;
                        index = m_buffer.IndexOf(ConfigurableBase.DoubleCrLfBytes);
                        if (index < 0)
                        {
                            return 0;
                        }
                        // Skips the signature part's headers, four bytes past the start of the
                        // match. This equals DoubleCrLfBytes.Length only if that array has four
                        // bytes.
                        m_buffer.RemoveRange(0, index + 4);
                        m_state = 4;
                    }

                    if (m_state == 4)
                    {
                        m_buffer.AppendRange(p_buffer, p_offset, end);
                        p_offset = end;
                        // Each block is appended again until the closing boundary appears;
                        // everything before it is kept as the signature text.
                        index = m_buffer.IndexOf(m_MimeHeaderBoundary);
                        if (index >= 0)
                        {
                            m_detachedSignature = m_buffer.Slice(0, index);
                            m_state = 5;
                        }
                    }
                    return 0;
                }

                // When m_pem.Feed returns true, its buffer, offset and length replace the incoming
                // block for the rest of this call.
                if (m_pem.Feed(p_buffer, p_offset, p_count))
                {
                    p_buffer = m_pem.GetData();
                    p_offset = m_pem.GetOffset();
                    p_count = m_pem.GetLength();
                    if (p_count == 0)
                    {
                        return 0;
                    }
                    if (m_pem.IsComplete())
                    {
                        RaiseTraceData(m_logger, 1, "INFO", "Input message PEM encoded");
                    }
                    // A complete PEM block means the body needs Base64 decoding, so detection is
                    // switched off and a decoder is created at once.
                    if (m_base64 == null && m_pem.IsComplete())
                    {
                        m_detectEncoding = false;
                        m_base64 = new Base64Decoder();
                    }
                }

                if (m_detectEncoding)
                {
                    // Only the first block is examined. Binary DER input leaves m_base64 null for
                    // good, and text input gets a decoder for every later block.
                    if (SmimeProcessor.LooksLikeText(p_buffer, p_offset, p_count))
                    {
                        RaiseTraceData(m_logger, 1, "INFO", "Input message Base64 encoded");
                        m_base64 = new Base64Decoder();
                    }
                    m_detectEncoding = false;
                }

                if (m_base64 != null)
                {
                    p_buffer = m_base64.Decode(p_buffer, p_offset, p_count);
                    p_offset = 0;
                    p_count = p_buffer.Length;
                }

                // Joins the unparsed tail of earlier blocks with the new bytes. For example, with
                // 3 pending bytes and 10 new ones, hW is given 13 bytes; if it returns 8, the last
                // 5 become the new m_pending.
                byte[] data = new byte[m_pending.Length + p_count];
                IoUtil.CopyArray(m_pending, 0, data, 0, m_pending.Length);
                IoUtil.CopyArray(p_buffer, p_offset, data, m_pending.Length, p_count);
                int parsed = m_contentInfo.hW(data, 0);
                m_pending = new byte[data.Length - parsed];
                IoUtil.CopyArray(data, parsed, m_pending, 0, data.Length - parsed);
                return parsed;
            }
            catch (Exception e)
            {
                // Decoding and S/MIME exceptions pass through unchanged, and the two listed
                // PgpException codes keep their codes. Every other failure is reported as 10196.
                if (e is CmsDecodingException)
                {
                    throw;
                }
                if (e is SmimeException)
                {
                    throw;
                }
                if (e is PgpException && ((PgpException)e).w() == 447)
                {
                    throw new CmsVerificationException(e, 447, "Missing data.");
                }
                if (e is PgpException && ((PgpException)e).w() == 304)
                {
                    throw new CmsVerificationException(e, 304, PgpException.c(e));
                }
                throw new CmsVerificationException(e, 10196, "Signature is not a correct PKCS7 signature.");
            }
        }

        /// <summary>
        /// Finishes the input and verifies the signature.
        /// </summary>
        public void Complete()
        {
            // The order matters: leftover PEM data is parsed first, then buffered content is
            // hashed, then the detached signature is parsed, then streamed content is hashed. Only
            // after all of that are the digests finished, so every signed byte is counted.
            try
            {
                byte[] block = m_pem.TakeBlock();
                if (block != null)
                {
                    ProcessData(block, 0, block.Length);
                }

                // Flushes the tail kept in m_content by AppendContent and marks it as the final
                // stage. This is skipped when a stream supplies the content.
                if (m_contentLength > 0 && m_input == null)
                {
                    UpdateDigests(m_content, 0, m_contentLength);
                    m_sink.ProcessVerifyStage(m_content, 0, m_contentLength, true);
                }

                if (m_MimeHeaderBoundary.Length > 0)
                {
                    RaiseTraceData(m_logger, 3, "VERIFY", "Detach message signature:  (" + m_detachedSignature.Length + ") " + StringUtil.ni(m_detachedSignature));
                    // DecodeSignature picks between two conversions of the text based on its first
                    // 5000 bytes, and the parser then reads the result.
                    m_detachedSignature = DecodeSignature(m_detachedSignature);
                    m_contentInfo.E(m_detachedSignature);
                }

                if (m_input != null)
                {
                    byte[] chunk = new byte[65536];
                    int read;
                    // Reads until Bz returns 0 or less, hashing each chunk before handing it to
                    // the sink.
                    while ((read = m_input.Bz(chunk)) > 0)
                    {
                        UpdateDigests(chunk, 0, read);
                        m_sink.ProcessVerifyStage(chunk, 0, read, false);
                    }
                }

                // FinishDigest returns null for any hash that was never created, so only the
                // digests set up by the constructor reach Verify.
                CmsVerificationResult result = Verify(m_contentInfo, m_host, FinishDigest(m_md5), FinishDigest(m_sha1), FinishDigest(m_sha256), FinishDigest(m_sha384), FinishDigest(m_sha512), FinishDigest(m_sha224));
                m_digestAlgorithm = result.B;
                m_contentDigest = result.n;
                m_signerCert = result.M;
                m_capabilities = result.f;
                m_signatureAlgorithm = result.a;
                m_signingTime = result.O;
            }
            catch (Exception e)
            {
                // PgpException codes and messages are kept when wrapped; any other exception
                // becomes code 10196.
                if (e is PgpException)
                {
                    PgpException error = (PgpException)e;
                    throw new CmsVerificationException((Exception)error, error.w(), error.N());
                }
                throw new CmsVerificationException(e, 10196, PgpException.c(e));
            }
        }

        /// <summary>
        /// Verifies a detached or encapsulated signature.
        /// </summary>
        /// <param name="p_content">The signed content, or its hash when p_contentIsHash is set.</param>
        /// <param name="p_signature">The encoded signature.</param>
        /// <param name="p_contentIsHash">True if p_content already holds the hash.</param>
        public CmsVerificationResult VerifySignature(byte[] p_content, byte[] p_signature, bool p_contentIsHash)
        {
            // Works on a fresh parser with no stream and does not touch the streaming hash fields.
            // It still sets m_messageCerts and may add to m_followingCerts through Verify.
            try
            {
                Pkcs7ContentInfo info = new Pkcs7ContentInfo((CmsStreamBase)null);
                info.E(p_signature);
                // With no content supplied, the encapsulated octet string inside the signed data
                // is used, so an attached signature can be checked on its own.
                if (p_content == null && info.L is SignedDataStructure)
                {
                    SignedDataStructure signedData = (SignedDataStructure)info.L;
                    if (signedData.idz.L is OctetStringContent)
                    {
                        p_content = ((OctetStringContent)signedData.idz.L).O();
                    }
                }

                // When the caller already holds a hash, the same bytes are passed for all six
                // algorithms, and VerifySigner uses whichever one the signer's digest algorithm
                // selects.
                if (p_contentIsHash)
                {
                    return Verify(info, m_host, p_content, p_content, p_content, p_content, p_content, p_content);
                }
                // Hashes the content with all six algorithms up front because the signer's digest
                // algorithm is not known until VerifySigner reads it.
                return Verify(info, m_host, DigestEngine.a("md5", p_content), DigestEngine.a("sha1", p_content), DigestEngine.a("sha-256", p_content), DigestEngine.a("sha-384", p_content), DigestEngine.a("sha-512", p_content), DigestEngine.a("sha-224", p_content));
            }
            catch (Exception e)
            {
                if (e is PgpException)
                {
                    PgpException error = (PgpException)e;
                    throw new CmsVerificationException((Exception)error, error.w(), error.N());
                }
                throw new CmsVerificationException(e, 10196, PgpException.c(e));
            }
        }

        /// <summary>
        /// Common check for streamed and one-shot verification. It rejects an unfinished or
        /// non-SignedData structure, loads the embedded certificates, and tries each SignerInfo in
        /// turn, returning the first that verifies.
        /// </summary>
        private CmsVerificationResult Verify(Pkcs7ContentInfo p_info, IMimeContext p_host, byte[] p_md5, byte[] p_sha1, byte[] p_sha256, byte[] p_sha384, byte[] p_sha512, byte[] p_sha224)
        {
            if (!p_info.glm)
            {
                throw new CmsVerificationException(447, "No more data.");
            }
            // p_info.W.X must be SignedData; a PKCS#7 structure of any other content type fails
            // here.
            if (!(p_info.W.X is SignedDataStructure))
            {
                throw new CmsVerificationException(10196, "Signature is not a correct PKCS7 signature.");
            }

            SignedDataStructure signedData = (SignedDataStructure)p_info.W.X;
            // Stored in a field because FindSignerCertificate, ReportSigners and the
            // following-certificate scan in VerifySigner all read it.
            m_messageCerts = GetCertificates(signedData);

            if (signedData.iec.U() <= 0)
            {
                throw new CmsVerificationException(10196, "Message was signed by multiple signers, or none.");
            }
            // Exactly one entry in the digestAlgorithms set is allowed, because VerifySigner
            // compares every signer's digest algorithm against g(0).
            if (signedData.U.U() != 1)
            {
                throw new CmsVerificationException(10196, "Signed message contained multiple message digests, or else none.");
            }

            if (m_verboseLogging && p_host != null)
            {
                ReportSigners(signedData);
            }

            // Logging failures are swallowed so that a problem in diagnostic output cannot make
            // verification fail.
            try
            {
                LogCertificates(m_logger, "VERIFY", signedData);
                LogSignerInfos(m_logger, "VERIFY", signedData);
            }
            catch (Exception)
            {
            }

            // With a single signer, its exception propagates directly instead of going through the
            // retry loop.
            if (signedData.iec.U() == 1)
            {
                return VerifySigner(p_info, 0, p_host, p_md5, p_sha1, p_sha256, p_sha384, p_sha512, p_sha224);
            }

            CmsVerificationException firstError = null;
            for (int i = 0; i < signedData.iec.U(); i++)
            {
                try
                {
                    // VerifySigner wraps every failure as a CmsVerificationException, so each
                    // failed signer is caught here and the next index is tried.
                    return VerifySigner(p_info, i, p_host, p_md5, p_sha1, p_sha256, p_sha384, p_sha512, p_sha224);
                }
                catch (CmsVerificationException e)
                {
                    if (i == 0)
                    {
                        firstError = e;
                    }
                }
            }
            // When every signer fails, the error from the first SignerInfo is reported, not the
            // last one.
            throw firstError;
        }

        /// <summary>
        /// Reports each SignerInfo's issuer, serial number, key identifier and certificate bytes to
        /// the host; it is used only when verbose logging is enabled.
        /// </summary>
        private void ReportSigners(SignedDataStructure p_signedData)
        {
            // certData is declared outside the loop, so a signer whose certificate is not found is
            // reported with the bytes of the previous match.
            byte[] certData = ConfigurableBase.EmptyBytes;
            for (int i = 0; i < p_signedData.iec.U(); i++)
            {
                SignerInfo signer = (SignerInfo)p_signedData.iec.g(i);
                string issuer = CertificateChainValidator2.FormatDistinguishedName(signer.idu.B.M);
                string serialNumber = StringUtil.ni(signer.idu.U.l);
                byte[] keyId = signer.idv.l;
                PgpException[] error = new PgpException[1];

                // Searches only the embedded certificates, with the store lookup turned off.
                Certificate cert = FindSignerCertificate(issuer, serialNumber, keyId, m_messageCerts, false, m_logger, error);
                if (error[0] != null)
                {
                    throw error[0];
                }
                if (cert != null)
                {
                    certData = cert.w();
                }
                if (m_host != null)
                {
                    m_host.Wq(issuer, serialNumber, StringUtil.ni(keyId), certData);
                }
            }
        }

        /// <summary>
        /// Writes the embedded certificates at trace level 2. Plain certificate nodes and extended
        /// certificate nodes are logged differently, and the method does nothing unless the logger
        /// passes both of its checks.
        /// </summary>
        public static void LogCertificates(ILogger p_logger, string p_category, SignedDataStructure p_signedData)
        {
            if (p_logger == null || p_logger.YWz() < 2 || !p_logger.YWV())
            {
                return;
            }

            RaiseTraceData(p_logger, 2, p_category, "Certificate count: " + p_signedData.iea.U());
            for (int i = 0; i < p_signedData.iea.U(); i++)
            {
                CertNode node = (CertNode)p_signedData.iea.g(i);
                RaiseTraceData(p_logger, 2, p_category, "-----BEGIN Certificate " + i + "-----");
                // A node holds either h or P; a node with neither only gets its BEGIN and END
                // markers.
                if (node.h != null)
                {
                    RaiseTraceData(p_logger, 2, p_category, "CertInfoType Certificate");
                    LogCertificate(p_logger, p_category, node.h);
                }
                else if (node.P != null)
                {
                    RaiseTraceData(p_logger, 2, p_category, "CertInfoType ExtendedCertificate");
                    CertificateExtendedContent extended = node.P;
                    RaiseTraceData(p_logger, 2, p_category, "CMSVersion      : " + extended.P.F.o);
                    LogCertificate(p_logger, p_category, extended.P.k);
                    RaiseTraceData(p_logger, 2, p_category, "UnauthAttributes: " + StringUtil.ni(extended.P.h.l));
                    RaiseTraceData(p_logger, 2, p_category, "SignatureAlg    : " + extended.R.n.o + " (" + CertificateChainValidator2.OT(extended.R.n.o) + ")");
                    RaiseTraceData(p_logger, 2, p_category, "SignatureVal    : (" + extended.U.l.Length + " bytes) " + StringUtil.ni(extended.U.l));
                }
                RaiseTraceData(p_logger, 2, p_category, "-----END Certificate " + i + "-----");
            }
        }

        /// <summary>
        /// Writes the fields of one certificate's signed portion, including its validity range,
        /// public key algorithm and signature, at trace level 2.
        /// </summary>
        private static void LogCertificate(ILogger p_logger, string p_category, CmsSigner p_cert)
        {
            if (p_logger == null || p_logger.YWz() < 2 || !p_logger.YWV())
            {
                return;
            }

            X509TbsCertificate tbs = p_cert.F;
            RaiseTraceData(p_logger, 2, p_category, "Version          : " + ((X509VersionNumber)tbs.a.X).o);
            RaiseTraceData(p_logger, 2, p_category, "Issuer           : " + CertificateChainValidator2.Oj(CertificateChainValidator2.FormatDistinguishedName(tbs.m.M)));
            RaiseTraceData(p_logger, 2, p_category, "SerialNumber     : " + StringUtil.ni(tbs.w.l));
            RaiseTraceData(p_logger, 2, p_category, "Subject          : " + CertificateChainValidator2.FormatDistinguishedName(tbs.f.M));
            RaiseTraceData(p_logger, 2, p_category, "ValidityFrom     : " + tbs.e.j.a());
            RaiseTraceData(p_logger, 2, p_category, "ValidityTo       : " + tbs.e.q.a());
            RaiseTraceData(p_logger, 2, p_category, "PublicKeyAlg     : " + tbs.ids.K.n.o + CertificateChainValidator2.Ol(tbs.ids.K.n.o));
            // Issuer and subject unique IDs and extensions are optional, so each is written only
            // when present.
            if (tbs.L.v())
            {
                RaiseTraceData(p_logger, 2, p_category, "IssuerUniqueID   : " + StringUtil.ni(tbs.L.l));
            }
            if (tbs.t.v())
            {
                RaiseTraceData(p_logger, 2, p_category, "SubjectUniqueID  : " + StringUtil.ni(tbs.t.l));
            }
            if (tbs.idt.v())
            {
                RaiseTraceData(p_logger, 2, p_category, "Extensions       : " + StringUtil.ni(tbs.idt.l));
            }
            RaiseTraceData(p_logger, 2, p_category, "SignatureAlg     : " + p_cert.o.n.o + " (" + CertificateChainValidator2.OT(p_cert.o.n.o) + ")");
            RaiseTraceData(p_logger, 2, p_category, "SignatureVal     : (" + p_cert.c.l.Length + " bytes) " + StringUtil.ni(p_cert.c.l));
        }

        /// <summary>
        /// Writes each SignerInfo at trace level 2. The key identifier is shown when non-empty, and
        /// issuer and serial number otherwise. Signed attributes are listed, with the message
        /// digest attribute decoded from its octet string.
        /// </summary>
        public static void LogSignerInfos(ILogger p_logger, string p_category, SignedDataStructure p_signedData)
        {
            if (p_logger == null || p_logger.YWz() < 2 || !p_logger.YWV())
            {
                return;
            }

            RaiseTraceData(p_logger, 2, p_category, "SignerInfo count : " + p_signedData.iec.U());
            for (int i = 0; i < p_signedData.iec.U(); i++)
            {
                SignerInfo signer = (SignerInfo)p_signedData.iec.g(i);
                RaiseTraceData(p_logger, 2, p_category, "-----BEGIN SignerInfo " + i + "-----");
                RaiseTraceData(p_logger, 2, p_category, "CMSVersion   : " + signer.U.o);
                if (signer.idv.l.Length > 0)
                {
                    RaiseTraceData(p_logger, 2, p_category, "SubjectKeyIdentifier : " + StringUtil.ni(signer.idv.l));
                }
                else
                {
                    RaiseTraceData(p_logger, 2, p_category, "Issuer       : " + CertificateChainValidator2.FormatDistinguishedName(signer.idu.B.M));
                    RaiseTraceData(p_logger, 2, p_category, "SerialNumber : " + StringUtil.ni(signer.idu.U.l));
                }
                RaiseTraceData(p_logger, 2, p_category, "DigestAlg    : " + signer.i.n.o + " (" + AlgorithmNames.c(signer.i.n.o) + ")");

                if (signer.idw.v())
                {
                    for (int j = 0; j < signer.idw.U(); j++)
                    {
                        AsnAttribute attribute = (AsnAttribute)signer.idw.g(j);
                        Asn1Collection value = attribute.R.g(0);
                        if (attribute.B.o.Equals("1.2.840.113549.1.9.4"))
                        {
                            Asn1OctetString digest = new Asn1OctetString();
                            digest.E(value.R());
                            RaiseTraceData(p_logger, 2, p_category, "Signed digest: " + StringUtil.ni(digest.l));
                        }
                        else
                        {
                            RaiseTraceData(p_logger, 2, p_category, "SignedAttr " + j + " : (" + attribute.B.o + ") " + StringUtil.ni(value.R()));
                        }
                    }
                }

                RaiseTraceData(p_logger, 2, p_category, "SignatureAlg : " + signer.idx.n.o + " (" + CertificateChainValidator2.OT(signer.idx.n.o) + ") ");
                // For RSASSA-PSS the parameters are cast to RsaPssParams so that the hash, mask
                // generation algorithm and salt length can be logged.
                if (signer.idx.n.o.Equals("1.2.840.113549.1.1.10"))
                {
                    RsaPssParams pss = (RsaPssParams)signer.idx.c;
                    RaiseTraceData(p_logger, 2, p_category, "PSS sigAlgorithm:     " + pss.P.n.o);
                    RaiseTraceData(p_logger, 2, p_category, "PSS maskGenAlgorithm: " + pss.K.V.n.o);
                    RaiseTraceData(p_logger, 2, p_category, "PSS saltLength:       " + pss.h.o);
                }
                RaiseTraceData(p_logger, 2, p_category, "SignatureVal : (" + signer.k.l.Length + " bytes) " + StringUtil.ni(signer.k.l));
                if (signer.a.v())
                {
                    RaiseTraceData(p_logger, 2, p_category, "UnsignedAttrs:  (" + signer.a.l.Length + " bytes) " + StringUtil.ni(signer.a.l));
                }
                RaiseTraceData(p_logger, 2, p_category, "-----END SignerInfo " + i + "-----");
            }
        }

        /// <summary>
        /// Verifies the SignerInfo at p_index. It picks the signer's certificate and checks the
        /// digest, any signed attributes and the signature value, returning the digest name,
        /// digest, certificate, capabilities, signature algorithm name and signing time.
        /// </summary>
        private CmsVerificationResult VerifySigner(Pkcs7ContentInfo p_info, int p_index, IMimeContext p_host, byte[] p_md5, byte[] p_sha1, byte[] p_sha256, byte[] p_sha384, byte[] p_sha512, byte[] p_sha224)
        {
            try
            {
                CmsVerificationResult result = new CmsVerificationResult();
                SignedDataStructure signedData = (SignedDataStructure)p_info.W.X;
                DigestAlgorithmContent digestAlgorithm = (DigestAlgorithmContent)signedData.U.g(0);
                SignerInfo signer = (SignerInfo)signedData.iec.g(p_index);

                // The signer's digest algorithm must equal the single entry of the
                // digestAlgorithms set, because that entry decides which precomputed digest is
                // used below.
                if (!signer.i.n.o.Equals(digestAlgorithm.n.o))
                {
                    throw new CmsVerificationException(10220, "Mismatch in message digest algorithm information.");
                }

                string signatureOid = signer.idx.n.o;
                result.a = AlgorithmNames.Q(signatureOid);
                bool isPss = signatureOid.Equals("1.2.840.113549.1.1.10");
                // -1 is kept as the salt length for every non-PSS signature; for PSS the value
                // comes from the parameters.
                int saltLength = -1;
                if (isPss)
                {
                    RsaPssParams pss = (RsaPssParams)signer.idx.c;
                    saltLength = pss.h.o;
                }
                else if (m_requireRsaPss)
                {
                    throw new PgpException(10192, "S/MIME message was not signed with RSASSA-PSS.");
                }

                // Only the listed RSA and ECDSA OIDs and RSASSA-PSS are accepted; any other
                // signature OID ends verification before a certificate is looked up.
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
                if (!knownAlgorithm)
                {
                    throw new CmsVerificationException(10220, "Message digest was encrypted with unknown algorithm: " + signatureOid);
                }

                // The serial number is uppercased so that later text comparisons and the host
                // report use one letter case.
                string serialNumber = StringUtil.ni(signer.idu.U.l).ToUpper(CultureInfo.InvariantCulture);
                byte[] signature = signer.k.l;

                // Builds the issuer string from the SignerInfo's issuer name, joining "name=value"
                // pairs with ", " in RDN order. For example, two attributes give "CN=Test CA,
                // O=Example Org".
                ObjectList rdns = signer.idu.B.M.W;
                string issuer = "";
                for (int i = 0; i < rdns.Count; i++)
                {
                    RdnAsn rdn = (RdnAsn)rdns[i];
                    ObjectList attributes = rdn.W;
                    for (int j = 0; j < attributes.Count; j++)
                    {
                        AttributeAsn attribute = (AttributeAsn)attributes[j];
                        string name = attribute.j.o;
                        string value = "";
                        // Tag 30 values are decoded as UTF-16BE and tag 12 values with
                        // StringUtil.ny; all other values go through StringUtil.nR.
                        if (attribute.B.X == 30)
                        {
                            value = StringUtil.Dn(attribute.B.l, "UTF-16BE");
                        }
                        else if (attribute.B.X == 12)
                        {
                            value = StringUtil.ny(attribute.B.l);
                        }
                        else
                        {
                            value = StringUtil.nR(attribute.B.l);
                        }
                        // Values that contain a comma are quoted so that the ", " separator stays
                        // unambiguous; for example, "A, B" becomes "\"A, B\"".
                        if (value.IndexOf(",", StringComparison.Ordinal) >= 0)
                        {
                            value = "\"" + value + "\"";
                        }
                        // A known attribute OID is replaced by its short name; an unknown OID
                        // stays in dotted form.
                        if (CertificateChainValidator2.GetOidName(name) != null)
                        {
                            name = CertificateChainValidator2.GetOidName(name);
                        }
                        issuer = issuer + (issuer.Length > 0 ? ", " : "") + name + "=" + value;
                    }
                }

                byte[] keyId = signer.idv.l;
                PgpException[] error = new PgpException[1];

                RaiseTraceData(m_logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + m_signerCerts.Count);
                // The first search covers caller-supplied certificates, including store lookups
                // for "*" entries. The embedded certificates are searched only when the caller
                // supplied none.
                Certificate signerCert = FindSignerCertificate(issuer, serialNumber, keyId, m_signerCerts, true, m_logger, error);
                if (signerCert == null && m_signerCerts.Count == 0)
                {
                    RaiseTraceData(m_logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + CertificateChainValidator2.Oj(issuer) + ")");
                    signerCert = FindSignerCertificate(issuer, serialNumber, keyId, m_messageCerts, false, m_logger, error);
                }

                // The host is told about the signer even when no certificate was found; in that
                // case the certificate data passed is built from ConfigurableBase.EmptyBytes.
                if (p_host != null)
                {
                    byte[] certData = StringUtil.Gx(signerCert == null ? ConfigurableBase.EmptyBytes : signerCert.KT());
                    p_host.Wq(issuer, serialNumber, StringUtil.ni(keyId).ToUpper(CultureInfo.InvariantCulture), certData);
                }

                // When the first two searches fail, the caller's list is searched again with the
                // store enabled; that search may record a store error in error[0].
                if (signerCert == null)
                {
                    RaiseTraceData(m_logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
                    signerCert = FindSignerCertificate(issuer, serialNumber, keyId, m_signerCerts, true, m_logger, error);
                }

                // The error is chosen in order: a recorded store failure first, then a mismatch
                // with the caller's certificates, then no certificates anywhere, then no match
                // among the embedded certificates.
                if (signerCert == null)
                {
                    if (error[0] != null)
                    {
                        throw error[0];
                    }
                    if (m_signerCerts != null && m_signerCerts.Count > 0)
                    {
                        throw new CmsVerificationException(10201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    if (m_messageCerts == null || m_messageCerts.Count == 0)
                    {
                        throw new CmsVerificationException(10198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    throw new CmsVerificationException(10201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serialNumber + ".");
                }

                RaiseTraceData(m_logger, 1, "VERIFY", "Matched Issuer      : " + CertificateChainValidator2.Oj(issuer));
                RaiseTraceData(m_logger, 1, "VERIFY", "Matched SerialNumber: " + StringUtil.ni(signer.idu.U.l));

                // Every embedded certificate after the first one whose hK() equals the signer's is
                // added to m_followingCerts. These are the extra certificates given to chain
                // validation.
                bool afterSigner = false;
                for (int i = 0; i < m_messageCerts.Count; i++)
                {
                    Certificate cert = (Certificate)m_messageCerts[i];
                    if (afterSigner)
                    {
                        m_followingCerts.Add(cert);
                    }
                    if (cert.hK().Equals(signerCert.hK()))
                    {
                        afterSigner = true;
                    }
                }

                if (m_validateChain)
                {
                    string[] warning = new string[1];
                    string[] failure = new string[1];
                    ObjectList chain = new ObjectList();
                    for (int i = 0; i < m_followingCerts.Count; i++)
                    {
                        chain.Add(StringUtil.nM(((Certificate)m_followingCerts[i]).Ke()));
                    }
                    // A non-empty warning is passed to the host even when validation succeeds;
                    // only a status other than TlsUtilities.ErrorCodeZero throws.
                    uint status = CertificateChainValidator2.ExecuteDefault(signerCert, chain, "", "", 0, null, null, warning, failure);
                    if (p_host != null && !StringUtil.qR(warning[0]))
                    {
                        p_host.t(280, warning[0]);
                    }
                    if (status != TlsUtilities.ErrorCodeZero)
                    {
                        throw new PgpException(280, failure[0]);
                    }
                }

                CmsSigner certInfo = new CmsSigner();
                certInfo.E(signerCert.KT());
                // The signer's public key is taken from the certificate that was matched, not from
                // anything else in the signature.
                Asn1Collection publicKey = certInfo.F.ids.S;
                // The digest algorithm name picks one of the digests computed earlier. If that
                // hash was never created, result.n is null at this point.
                string hashName = AlgorithmNames.x(digestAlgorithm.n.o);

                if (hashName.Equals("md5"))
                {
                    result.B = "md5";
                    result.n = p_md5;
                }
                else if (hashName.Equals("sha1"))
                {
                    result.B = "sha1";
                    result.n = p_sha1;
                }
                else if (hashName.Equals("sha256"))
                {
                    result.B = "sha-256";
                    result.n = p_sha256;
                }
                else if (hashName.Equals("sha384"))
                {
                    result.B = "sha-384";
                    result.n = p_sha384;
                }
                else if (hashName.Equals("sha512"))
                {
                    result.B = "sha-512";
                    result.n = p_sha512;
                }
                else if (hashName.Equals("sha224"))
                {
                    result.B = "sha-224";
                    result.n = p_sha224;
                }
                else
                {
                    throw new CmsVerificationException(10196, "Unsupported hash algorithm: " + digestAlgorithm.n.o);
                }

                byte[] computedHash = StringUtil.T(result.n);
                RaiseTraceData(m_logger, 2, "VERIFY", "Computed hash: " + StringUtil.ni(computedHash));

                byte[] signedHash = null;
                // Without signed attributes, the signature covers the content digest itself. With
                // them, it covers a hash of the re-encoded attributes, and the content digest must
                // equal the message digest attribute.
                if (!signer.idw.t)
                {
                    signedHash = computedHash;
                }
                else
                {
                    // signedAttributes is modified in place on the array that R() returns.
                    byte[] signedAttributes = signer.idw.R();
                    // Signed attributes are hashed with a SET tag.
                    signedAttributes[0] = 0x31;
                    signedHash = CalculateHash(signedAttributes, digestAlgorithm.n.o);

                    bool digestFound = false;
                    for (int i = 0; i < signer.idw.U(); i++)
                    {
                        AsnAttribute attribute = (AsnAttribute)signer.idw.g(i);
                        if (attribute.B.o.Equals("1.2.840.113549.1.9.4"))
                        {
                            AttributeValues values = attribute.R;
                            // The message digest attribute must have exactly one value, or
                            // verification fails.
                            if (values.U() != 1)
                            {
                                throw new CmsVerificationException(10196, "Could not find Message Digest in authenticatedAttributes.");
                            }
                            Asn1Collection value = values.g(0);
                            Asn1OctetString digest = new Asn1OctetString();
                            digest.E(value.R());
                            // Comparing the attribute with the locally computed digest is what
                            // ties the signature to the content that was streamed in.
                            if (!BytesEqual(digest.l, computedHash))
                            {
                                throw new CmsVerificationException(10196, "Message digest mismatch in signature.");
                            }
                            digestFound = true;
                        }
                        else if (attribute.B.o.Equals("1.2.840.113549.1.9.15"))
                        {
                            AttributeValues values = attribute.R;
                            // Capabilities and signing time are optional; only the first value of
                            // each is read.
                            if (values.U() >= 1)
                            {
                                Asn1Collection value = values.g(0);
                                result.f = ListCapabilities(value.l);
                            }
                        }
                        else if (attribute.B.o.Equals("1.2.840.113549.1.9.5"))
                        {
                            AttributeValues values = attribute.R;
                            if (values.U() >= 1)
                            {
                                Asn1Collection value = values.g(0);
                                Asn1Time time = new Asn1Time();
                                time.E(value.R());
                                // A signing time that cannot be converted is not fatal: it is only
                                // reported to the host and logged, and result.O stays unset.
                                try
                                {
                                    result.O = time.a();
                                }
                                catch (PgpException e)
                                {
                                    if (p_host != null)
                                    {
                                        p_host.t(10192, e.N());
                                    }
                                    RaiseTraceData(m_logger, 1, "VERIFY", e.N());
                                }
                            }
                        }
                    }

                    // When signed attributes are present, a missing message digest attribute is
                    // fatal even if the signature itself would verify.
                    if (!digestFound)
                    {
                        throw new CmsVerificationException(10196, "Unable to find message digest in signature.");
                    }
                }

                object keyParameters = null;
                // Key type 3 from GetKeyTypeFromOid takes the EC path with the curve OID from the
                // key parameters; every other key type is read as an RSA modulus and exponent.
                if (CertificateChainValidator2.GetKeyTypeFromOid(certInfo.F.ids.K.n.o) == 3)
                {
                    EcKey ecKey = new EcKey();
                    ecKey.SetCurveOid(((AlgorithmParamsAsn)certInfo.F.ids.K.c).o);
                    ecKey.LoadPrivateKey(publicKey.l);
                    keyParameters = ecKey;
                }
                else
                {
                    keyParameters = new RSAParameters() { Exponent = ((RsaPublicKeyParams)publicKey).H.l, Modulus = ((RsaPublicKeyParams)publicKey).o.l };
                }

                // Verification is tried with the last argument true and then, if that fails, with
                // it false; the signature is accepted if either call returns true.
                bool valid = BlobHelper.Y(keyParameters, signature, signedHash, hashName, isPss, hashName, saltLength, true);
                if (!valid)
                {
                    valid = BlobHelper.Y(keyParameters, signature, signedHash, hashName, isPss, hashName, saltLength, false);
                }
                if (!valid)
                {
                    throw new CmsVerificationException(10196, "Signature is not valid!");
                }

                result.M = signerCert;
                RaiseTraceData(m_logger, 2, "VERIFY", "Matched SignerInfo index: " + p_index);
                return result;
            }
            catch (Exception e)
            {
                // PgpExceptions keep their code and message, and anything else becomes 10196.
                // Verify's retry loop depends on every failure arriving as a
                // CmsVerificationException.
                if (e is PgpException)
                {
                    PgpException error = (PgpException)e;
                    throw new CmsVerificationException((Exception)error, error.w(), error.N());
                }
                throw new CmsVerificationException(e, 10196, PgpException.c(e));
            }
        }

        /// <summary>
        /// Turns each certificate node into a Certificate, using the inner certificate of extended
        /// nodes. Empty nodes are reported to the host as code 10196 and skipped.
        /// </summary>
        private ObjectList GetCertificates(SignedDataStructure p_signedData)
        {
            ObjectList certs = new ObjectList();
            for (int i = 0; i < p_signedData.iea.U(); i++)
            {
                CertNode node = (CertNode)p_signedData.iea.g(i);
                if (node.h != null)
                {
                    certs.Add(new Certificate(node.h.R()));
                }
                else if (node.P != null)
                {
                    certs.Add(new Certificate(node.P.P.k.R()));
                }
                else if (m_host != null)
                {
                    m_host.t(10196, "Signed content contained an empty certificate.");
                }
            }
            return certs;
        }

        /// <summary>
        /// Attempts to find the certificate that matches the "Issuer and Serial Number" field
        /// or the subject key identifier of the signer.
        /// </summary>
        /// <param name="p_issuer">The Issuer of the Signer's certificate.</param>
        /// <param name="p_serialNumber">The serial number of the Signer's certificate.</param>
        /// <param name="p_keyId">The subject key identifier of the Signer's certificate.</param>
        /// <param name="p_certs">The certificates to search.</param>
        /// <param name="p_checkStore">True to look up certificates given as "*" in the store.</param>
        /// <param name="p_logger">The logger.</param>
        /// <param name="p_error">Receives the error if the store lookup fails.</param>
        /// <returns> The Certificate matching whatever is in the signature.</returns>
        private Certificate FindSignerCertificate(
                string p_issuer
            ,   string p_serialNumber
            ,   byte[] p_keyId
            ,   ObjectList p_certs
            ,   bool p_checkStore
            ,   ILogger p_logger
            ,   PgpException[] p_error)
        {
            // A null or empty list means no match, and p_error is left untouched.
            if (p_certs == null || p_certs.Count == 0)
            {
                return null;
            }

            Certificate foundCert = null;
            // Both issuers are passed through Oj before comparison, so formatting differences that
            // Oj handles do not block a match.
            p_issuer = CertificateChainValidator2.Oj(p_issuer);

            for (int i = 0; i < p_certs.Count; i++)
            {
                Certificate tempCert = (Certificate)p_certs[i];
                if (p_logger != null && p_logger.YWz() >= 2 && p_logger.YWV())
                {
                    ByteBuffer2 formatter = new ByteBuffer2();
                    formatter.L("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] { CertificateChainValidator2.Oj(tempCert.KS()), tempCert.hK() });
                    formatter.N("SignerInfo issuer: %s, serialNumber: %s", new object[] { CertificateChainValidator2.Oj(p_issuer), p_serialNumber });
                    RaiseTraceData(p_logger, 2, "VERIFY", formatter.a());
                }

                string serialNumber = tempCert.hK();
                // Odd-length serial strings get a leading "0" before conversion, so "ABC" is
                // compared as "0ABC" against the signer's serial number.
                serialNumber = serialNumber.Length % 2 == 1 ? "0" + serialNumber : serialNumber;

                // A certificate matches on issuer plus serial number, or on the subject key
                // identifier when the signer supplied one; the first match in list order wins.
                if (tempCert != null &&
                    (CertificateChainValidator2.Oj(tempCert.KS()).Equals(p_issuer) &&
                     CertificateChainValidator2.BytesEqual(StringUtil.nw(p_serialNumber), StringUtil.nw(serialNumber)) ||
                    (p_keyId != null && p_keyId.Length > 0 &&
                    BytesEqual(tempCert.KQ(), p_keyId))))
                {
                    foundCert = tempCert;
                    break;
                }
            }

            // The store lookup runs only when no direct match was found, and only the first "*"
            // entry is tried.
            if (p_checkStore && foundCert == null)
            {
                for (int i = 0; i < p_certs.Count; i++)
                {
                    Certificate tempCert = (Certificate)p_certs[i];
                    if (tempCert != null && tempCert.KG().Equals("*"))
                    {
                        try
                        {
                            tempCert.D(p_issuer, p_serialNumber);
                        }
                        catch (Exception)
                        {
                            // A failed store lookup leaves its error in p_error[0] and ends the
                            // search with null; the caller decides whether to throw it.
                            p_error[0] = new CmsVerificationException(10201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + p_serialNumber + ".");
                            return null;
                        }

                        foundCert = tempCert;
                        break;
                    }
                }
            }
            return foundCert;
        }

        /// <summary>
        /// Walks the concatenated items in the capabilities value and collects the name derived
        /// from each item's first OID, keeping each name once. For example, items naming X, Y and X
        /// again give "X,Y".
        /// </summary>
        private static string ListCapabilities(byte[] p_data)
        {
            ObjectList names = new ObjectList();
            while (p_data.Length > 0)
            {
                Asn1Stream reader = new Asn1Stream(p_data);
                reader.cc();
                // Parsing stops at the first item whose j() value lacks bit 16, or whose stated
                // size cj() + g() runs past the remaining bytes; names collected so far are kept.
                if ((reader.j() & 16) != 16)
                {
                    break;
                }
                if (reader.cj() + reader.g() > p_data.Length)
                {
                    break;
                }

                // The item is split off and p_data shrinks to what is left, so the loop ends once
                // every byte has been used.
                byte[] item = new byte[reader.cj() + reader.g()];
                byte[] rest = new byte[p_data.Length - item.Length];
                IoUtil.CopyArray(p_data, 0, item, 0, item.Length);
                IoUtil.CopyArray(p_data, item.Length, rest, 0, rest.Length);
                p_data = rest;

                reader = new Asn1Stream(item);
                reader.a();
                string oid = reader.Z();
                string name = CertificateChainValidator2.Ol(oid);

                bool exists = false;
                for (int i = 0; i < names.Count; i++)
                {
                    if (names[i].Equals(name))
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

            string list = "";
            for (int i = 0; i < names.Count; i++)
            {
                if (i == 0)
                {
                    list = list + names[i];
                }
                else
                {
                    list = list + "," + names[i];
                }
            }
            return list;
        }

        /// <summary>
        /// Buffers encapsulated content in m_content. When a block would fill or overflow the
        /// 65536-byte buffer, the buffered bytes and the new block are hashed and sent to the sink
        /// together, and the buffer is emptied. For example, with 60000 bytes held and 10000
        /// arriving, one 70000-byte array is flushed. Whatever remains is flushed by Complete as
        /// the final stage.
        /// </summary>
        public void AppendContent(byte[] p_buffer, int p_offset, int p_count)
        {
            if (m_contentLength + p_count < m_content.Length)
            {
                IoUtil.CopyArray(p_buffer, p_offset, m_content, m_contentLength, p_count);
                m_contentLength += p_count;
            }
            else
            {
                byte[] data = new byte[m_contentLength + p_count];
                IoUtil.CopyArray(m_content, 0, data, 0, m_contentLength);
                IoUtil.CopyArray(p_buffer, p_offset, data, m_contentLength, p_count);
                UpdateDigests(data, 0, data.Length);
                if (m_logger != null && m_logger.YWz() >= 3)
                {
                    RaiseTraceData(m_logger, 3, "VERIFY", "Encapsulated content : " + StringUtil.ni(data));
                }
                m_sink.ProcessVerifyStage(data, 0, data.Length, false);
                m_contentLength = 0;
            }
        }

        /// <summary>
        /// Takes micalg and boundary from the parameters of Content-Type headers. The first
        /// non-empty value of each wins, and scanning stops once both are found; a header without
        /// ';' after its first character adds nothing.
        /// </summary>
        private void GetMicAlgAndBoundary(
                  string p_headers
                , string[] p_AlgorithmsValue
                , string[] p_bundaryValue)
        {
            p_AlgorithmsValue[0] = p_bundaryValue[0] = "";
            ObjectList headers = new ObjectList();
            HeaderReader.ParseHeaders(headers, p_headers);

            for (int i = 0; i < headers.Count; i++)
            {
                HeaderField header = (HeaderField)headers[i];

                if (header.D("Content-Type"))
                {
                    if (p_AlgorithmsValue[0].Length <= 0 || p_bundaryValue[0].Length <= 0)
                    {
                        string temp = header.g();

                        int n = temp.IndexOf(';');
                        if (n > 0)
                        {
                            ObjectList parameters = ContentParameter.a(StringUtil.DB(temp, n + 1).Trim());
                            if (p_AlgorithmsValue[0].Length <= 0)
                                p_AlgorithmsValue[0] = ContentParameter.D(parameters, "micalg");
                            if (p_bundaryValue[0].Length <= 0)
                                p_bundaryValue[0] = ContentParameter.D(parameters, "boundary");
                        }
                    }

                    if (p_AlgorithmsValue[0].Length > 0 && p_bundaryValue[0].Length > 0)
                        break;
                }
            }
        }

        /// <summary>
        /// Two nulls count as equal, one null does not, and otherwise the arrays must have the same
        /// length and bytes.
        /// </summary>
        public static bool BytesEqual(byte[] p_first, byte[] p_second)
        {
            if (p_first == null && p_second == null)
            {
                return true;
            }
            if (p_first == null || p_second == null)
            {
                return false;
            }
            if (p_first.Length != p_second.Length)
            {
                return false;
            }
            for (int i = 0; i < p_first.Length; i++)
            {
                if (p_first[i] != p_second[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hashes with the algorithm named by the digest OID, turning a CryptographicException into
        /// a PgpException.
        /// </summary>
        private static byte[] CalculateHash(byte[] p_data, string p_digestOid)
        {
            try
            {
                return DigestEngine.a(AlgorithmNames.c(p_digestOid), p_data);
            }
            catch (CryptographicException e)
            {
                throw new PgpException(e);
            }
        }

        /// <summary>
        /// Only the first 5000 bytes are checked. If any of them is outside 9, 10, 13, 32 and the
        /// range 43 to 122, the data is converted with StringUtil.T; otherwise it goes through
        /// StringUtil.y.
        /// </summary>
        private static byte[] DecodeSignature(byte[] p_data)
        {
            int limit = 5000;
            if (p_data.Length < 5000)
            {
                limit = p_data.Length;
            }
            for (int i = 0; i < limit; i++)
            {
                byte b = p_data[i];
                if (!((b >= 43 || b == 32 || b == 13 || b == 10 || b == 9) && b <= 122))
                {
                    return StringUtil.T(p_data);
                }
            }
            return StringUtil.y(p_data);
        }

        private void UpdateDigests(byte[] p_data)
        {
            UpdateDigests(p_data, 0, p_data.Length);
        }

        /// <summary>
        /// Every hash that exists gets the same bytes, so the digests stay in step whichever one
        /// the signer names later. Any failure becomes PgpException 10220.
        /// </summary>
        private void UpdateDigests(byte[] p_data, int p_offset, int p_count)
        {
            try
            {
                if (m_md5 != null)
                {
                    m_md5.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
                if (m_sha1 != null)
                {
                    m_sha1.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
                if (m_sha256 != null)
                {
                    m_sha256.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
                if (m_sha384 != null)
                {
                    m_sha384.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
                if (m_sha512 != null)
                {
                    m_sha512.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
                if (m_sha224 != null)
                {
                    m_sha224.TransformBlock(p_data, p_offset, p_count, p_data, p_offset);
                }
            }
            catch (Exception)
            {
                throw new PgpException(10220, "Unable to calculate message digest.");
            }
        }

        /// <summary>
        /// Closes the hash with an empty final block. It must be called only once per hash, after
        /// all content has been fed through UpdateDigests.
        /// </summary>
        private byte[] FinishDigest(HashAlgorithm p_hash)
        {
            if (p_hash == null)
            {
                return null;
            }
            try
            {
                p_hash.TransformFinalBlock(new byte[0], 0, 0);
            }
            catch (Exception)
            {
                throw new PgpException(10220, "Unable to calculate message digest.");
            }
            return BlobHelper.O(p_hash);
        }

        /// <summary>
        /// LF is first expanded to CRLF, then the resulting CR CR LF is folded back, so existing
        /// CRLF pairs are not doubled. For example, "a\r\nb\nc" becomes "a\r\r\nb\r\nc" and then
        /// "a\r\nb\r\nc".
        /// </summary>
        private static byte[] NormalizeLineEndings(byte[] p_data)
        {
            if (p_data == null || p_data.Length == 0)
            {
                return p_data;
            }
            ByteBuffer buffer = new ByteBuffer();
            buffer.AssignAll(p_data);
            buffer.ReplaceAll(ConfigurableBase.LineFeedBytes, ConfigurableBase.CrLfBytes);
            buffer.ReplaceAll(new byte[] { 13, 13, 10 }, ConfigurableBase.CrLfBytes);
            return buffer.ToArray();
        }

        private static void RaiseTraceData(ILogger p_logger, int p_level, string p_category, string p_message)
        {
            // A message is written only when the logger exists, its YWz() value reaches p_level
            // and YWV() is true.
            if (p_logger != null && p_logger.YWz() >= p_level && p_logger.YWV())
            {
                p_logger.tt(p_level, p_message, p_category);
            }
        }
    }
}
