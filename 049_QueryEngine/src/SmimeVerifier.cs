/*
 * Verifies S/MIME and CMS signatures, either as a streamed multipart/signed message or as a
 * detached pair of content and signature bytes. The constructor reads the boundary and micalg from
 * the content type and creates only the needed hash objects, or all of them when micalg is
 * unknown. ProcessChunk then either splits multipart input, hashing the signed part and keeping
 * the Base64 signature, or decodes PEM or Base64 input and feeds it to an Asn1Decoder.
 * VerifyParsed checks the parsed SignedData shape and hands each signer to VerifySigner, which
 * finds the certificate, compares digests and checks the signature. Options must be set before
 * verification runs.
 */
namespace QueryEngine {
    using System;

    internal sealed class SmimeVerifier : VerifierBase {

        /// <summary>
        /// Same as the full constructor with ignoreMicalg false, so a micalg parameter in the
        /// content type selects the single digest to compute.
        /// </summary>
        internal SmimeVerifier(ProgressListener listener, IMimeHandler handler, LinkCollection signerCerts, string contentType) :
            this(listener, handler, signerCerts, contentType, false) {
        }

        private IMimeHandler mimeHandler = null;
        private Asn1Decoder decoder = null;
        /// <summary>
        /// Bytes the ASN.1 decoder has not yet consumed; ProcessChunk puts them in front of the
        /// next chunk so a structure split across chunks can still be parsed.
        /// </summary>
        private byte[] pending = new byte[0];
        /// <summary>
        /// Holds the Base64 text between the signature part's headers and the closing boundary once
        /// the multipart parse reaches state 5.
        /// </summary>
        private byte[] signatureBase64 = new byte[0];
        /// <summary>
        /// Empty unless the content type carried a boundary parameter; a non-empty value switches
        /// ProcessChunk to multipart parsing.
        /// </summary>
        private byte[] boundary = new byte[0];
        private LinkCollection signerCerts = null;
        /// <summary>
        /// Certificates carried inside the SignedData, set by VerifyParsed before any signer is
        /// checked and searched when SignerCerts gives no match.
        /// </summary>
        private LinkCollection embeddedCerts = null;
        /// <summary>
        /// Running hashes over the signed content; any of these may be null, and UpdateDigests
        /// feeds only those that are not.
        /// </summary>
        private System.Security.Cryptography.HashAlgorithm md5 = null;
        private System.Security.Cryptography.HashAlgorithm sha1 = null;
        private System.Security.Cryptography.HashAlgorithm sha256 = null;
        private System.Security.Cryptography.HashAlgorithm sha384 = null;
        private System.Security.Cryptography.HashAlgorithm sha512 = null;
        private System.Security.Cryptography.HashAlgorithm sha224 = null;
        private ByteBuilder mimeBuffer = new ByteBuilder();
        /// <summary>
        /// Multipart parse state: 0 waits for the first boundary, 1 handles the signed part's first
        /// block, 2 streams the signed content, 3 skips the signature part's headers, 4 collects
        /// the Base64 signature, 5 means collection finished.
        /// </summary>
        private int mimeState = 0;
        /// <summary>
        /// Embedded certificates that follow the matched signer certificate; VerifySigner appends
        /// to it and never clears it, so entries from earlier signers or calls remain.
        /// </summary>
        private LinkCollection collectedSigners = new LinkCollection();
        /// <summary>
        /// Encoding detection runs on the first non-PEM chunk only; after that the choice of Base64
        /// or binary is fixed.
        /// </summary>
        private bool detectEncoding = true;
        private Base64Decoder base64Decoder = null;
        private PemCmsReader pemReader = new PemCmsReader();
        /// <summary>
        /// Number of bytes held in contentBuffer that have not yet been hashed or written out.
        /// </summary>
        private int bufferedCount = 0;
        private byte[] contentBuffer = new byte[65536]; // 64kb buffer
        private bool normalizeLineEndings = false;
        private bool requireRsaPss = false;
        private bool checkSignerChain = false;
        private bool validateChain = false;
        private ProgressListener listener = null;
        private ContentType chainPolicy = null;
        /// <summary>
        /// While null, every Log call and the three static log dumps return at once.
        /// </summary>
        private DataSink diagnostics = null; // No log available, disabled.

        internal SmimeVerifier(ProgressListener listener, IMimeHandler handler, LinkCollection signerCerts, string contentType, bool ignoreMicalg) {
            this.listener = listener;
            mimeHandler = handler;
            this.signerCerts = signerCerts;
            // The decoder is built with this verifier, so it stays bound to this instance for the
            // whole stream.
            decoder = new Asn1Decoder(this);
            try {
                // Single-element arrays act as out parameters for ParseContentType.
                string[] micalg = new string[] { "" };
                string[] boundaryName = new string[] { "" };
                ParseContentType(contentType, micalg, boundaryName);
                if (boundaryName[0] != null && boundaryName[0].Length > 0) {
                    // Boundary lines in the body are the parameter prefixed with two dashes, so a
                    // parameter "abc" is searched as "--abc".
                    boundary = AsciiBytes.uW("--" + boundaryName[0]);
                    Log(diagnostics, 1, "VERIFY", "Input message boundary: " + boundaryName[0]);
                }
                // With ignoreMicalg the empty string falls through to the final branch, so all
                // digests are computed.
                if (ignoreMicalg) {
                    micalg[0] = ""; // Ignore micalg being passed in, or in the message itself
                }
                // When the digest function is unknown, all of them are calculated.
                if (AsciiBytes.ey(micalg[0], "sha1") || AsciiBytes.ey(micalg[0], "sha-1")) {
                    sha1 = AsymmetricKeys.J("sha1");
                } else if (AsciiBytes.ey(micalg[0], "md5")) {
                    md5 = AsymmetricKeys.J("md5");
                } else if (AsciiBytes.ey(micalg[0], "sha-256") || AsciiBytes.ey(micalg[0], "sha256")) {
                    sha256 = AsymmetricKeys.J("sha-256");
                } else if (AsciiBytes.ey(micalg[0], "sha-384") || AsciiBytes.ey(micalg[0], "sha384")) {
                    sha384 = AsymmetricKeys.J("sha-384");
                } else if (AsciiBytes.ey(micalg[0], "sha-512") || AsciiBytes.ey(micalg[0], "sha512")) {
                    sha512 = AsymmetricKeys.J("sha-512");
                } else if (AsciiBytes.ey(micalg[0], "sha-224") || AsciiBytes.ey(micalg[0], "sha224")) {
                    sha224 = AsymmetricKeys.J("sha-224");
                } else {
                    // Unknown or empty micalg computes every digest so whichever algorithm the
                    // SignerInfo names later has a value ready.
                    sha1 = AsymmetricKeys.J("sha1");
                    try {
                        // MD5 and SHA-224 may be unavailable; a failure to create them is
                        // swallowed and the field stays null, while the other algorithms must
                        // succeed.
                        md5 = AsymmetricKeys.J("md5");
                    } catch (Exception) {
                    }
                    sha256 = AsymmetricKeys.J("sha-256");
                    sha384 = AsymmetricKeys.J("sha-384");
                    sha512 = AsymmetricKeys.J("sha-512");
                    try {
                        sha224 = AsymmetricKeys.J("sha-224");
                    } catch (Exception) {
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                // Only CryptographicException is mapped to a CodecException; other exceptions
                // leave the constructor unchanged.
                throw new CodecException(ErrorCodes.L, ex.Message);
            }
        }

        // Public methods
        public LinkCollection GetCollectedSigners() {
            // Returns the live collection, not a copy, so later verifications keep adding to what
            // the caller holds.
            return collectedSigners;
        }

        public void SetNormalizeLineEndings(bool value) {
            normalizeLineEndings = value;
        }

        public void SetRequireRsaPss(bool value) {
            requireRsaPss = value;
        }

        public void SetChainPolicy(ContentType value) {
            chainPolicy = value;
        }

        public void SetDiagnostics(DataSink value) {
            diagnostics = value;
        }

        public void SetCheckSignerChain(bool value) {
            checkSignerChain = value;
        }

        public void SetValidateChain(bool value) {
            validateChain = value;
        }

        /// <summary>
        /// Processes a chunk of the input message and returns the number of bytes parsed.
        /// </summary>
        public int ProcessChunk(byte[] data, int offset, int count) {
            try {
                // Multipart path; it always returns 0 and keeps all unconsumed bytes in mimeBuffer
                // between calls, so each state appends the new chunk and then advances offset to
                // end so later states append nothing twice.
                if (boundary.Length > 0) {
                    int index;
                    int end = offset + count;
                    byte[] part;
                    if (mimeState == 0) {
                        mimeBuffer.a(data, offset, end);
                        offset = end;
                        // A negative index means the first boundary has not arrived yet, so the
                        // method waits for more input in state 0.
                        index = mimeBuffer.Z(boundary);
                        if (index < 0) {
                            return 0;
                        }
                        // Drops everything up to the boundary plus two bytes past it, the line end
                        // after the boundary line.
                        mimeBuffer.J(0, index + boundary.Length + 2);
                        mimeState = 1;
                    }
                    if (mimeState == 1) {
                        mimeBuffer.a(data, offset, end);
                        offset = end;
                        // Searches for the ByteConstants.u marker inside the first block of the
                        // signed part.
                        index = mimeBuffer.Z(ByteConstants.u);
                        if (index < 0) {
                            // Still reading content
                            if (!SecureMimeStream.IsPrintableText(mimeBuffer.C(), false)) {
                                mimeState = 2;
                            }
                            return 0;
                        }
                        // Update the digest
                        if (SecureMimeStream.IsPrintableText(mimeBuffer.C(), true) && ByteBuilder.L(mimeBuffer.C(), boundary) >= index) {
                            part = mimeBuffer.rb(0, index + ByteConstants.u.Length); // Include CRLF
                            mimeBuffer.J(0, index + ByteConstants.u.Length);
                            UpdateDigests(part);
                            mimeHandler.WriteSigned(part, 0, part.Length, false);
                        }
                        mimeState = 2;
                    }
                    if (mimeState == 2) {
                        mimeBuffer.a(data, offset, end);
                        offset = end;
                        index = mimeBuffer.Z(boundary);
                        if (index < 0) {
                            // Update digest with any bytes we have
                            if (mimeBuffer.S() > boundary.Length + 2) {
                                part = mimeBuffer.rb(0, mimeBuffer.S() - (boundary.Length + 2));
                                // Save current size
                                int size = part.Length;
                                if (normalizeLineEndings) {
                                    part = NormalizeLineEndings(part);
                                }
                                UpdateDigests(part);
                                mimeBuffer.J(0, size);
                                mimeHandler.WriteSigned(part, 0, part.Length, false);
                            }
                            return 0;
                        }
                        // Found boundary
                        if (index > 1) {
                            part = mimeBuffer.rb(0, index - 2); // Ignore CRLF from msg
                            if (normalizeLineEndings) {
                                part = NormalizeLineEndings(part);
                            }
                            UpdateDigests(part);
                            mimeBuffer.J(0, index + boundary.Length + 2);
                            // The last update completes the signed content
                            mimeHandler.WriteSigned(part, 0, part.Length, true);
                        }
                        // State 2 ends here even when index is 0 or 1, in which case no final
                        // write marked true is made.
                        mimeState = 3;
                    }
                    if (mimeState == 3) {
                        // Find end of headers
                        mimeBuffer.a(data, offset, end);
                        offset = end;
                        index = mimeBuffer.Z(ByteConstants.u);
                        if (index < 0) {
                            return 0;
                        }
                        // Removes everything up to index + 4, skipping the header block that
                        // precedes the Base64 signature.
                        mimeBuffer.J(0, index + 4);
                        mimeState = 4;
                    }
                    if (mimeState == 4) {
                        // Collect the Base64
                        mimeBuffer.a(data, offset, end);
                        offset = end;
                        index = mimeBuffer.Z(boundary); // Look for the end boundary
                        if (index >= 0) {
                            // The signature text stops right at the closing boundary and stays in
                            // the buffer for later use; further chunks in state 5 are only
                            // returned as 0.
                            signatureBase64 = mimeBuffer.rb(0, index);
                            mimeState = 5;
                        }
                    }
                    return 0;
                }
                // Non-multipart path; the PEM reader sees every chunk first and, when it
                // recognizes PEM, replaces data, offset and count with its own buffer.
                if (pemReader.ProcessChunk(data, offset, count)) {
                    // We found some PEM!
                    data = pemReader.GetData();
                    offset = pemReader.GetOffset();
                    count = pemReader.GetRemaining();
                    // A zero remaining count means the PEM reader is still gathering input, so
                    // nothing reaches the decoder yet.
                    if (count == 0) {
                        // Filled the buffer.
                        return 0;
                    }
                    if (pemReader.IsFinished()) {
                        Log(diagnostics, 1, "INFO", "Input message PEM encoded");
                    }
                    // Finished PEM always means Base64 inside, so the decoder is created once and
                    // detection is switched off to stop it running again.
                    if (base64Decoder == null && pemReader.IsFinished()) {
                        detectEncoding = false;
                        base64Decoder = new Base64Decoder();
                    }
                }
                if (detectEncoding) {
                    // Detection looks only at the first chunk: mostly-text input is treated as
                    // Base64, anything else as binary DER.
                    if (SecureMimeStream.IsMostlyText(data, offset, count)) {
                        Log(diagnostics, 1, "INFO", "Input message Base64 encoded");
                        base64Decoder = new Base64Decoder();
                    }
                    detectEncoding = false;
                }
                if (base64Decoder != null) {
                    // Decoded bytes replace the input window, so from here offset is 0 and count
                    // is the decoded length.
                    data = base64Decoder.Decode(data, offset, count);
                    offset = 0;
                    count = data.Length;
                }
                // Collect the data that was passed in
                byte[] combined = new byte[pending.Length + count];
                SystemUtil.CopyArray(pending, 0, combined, 0, pending.Length);
                SystemUtil.CopyArray(data, offset, combined, pending.Length, count);
                // Parse the data that was collected
                int parsed = decoder.b(combined, 0);
                // Save the data that remains, unparsed
                pending = new byte[combined.Length - parsed];
                SystemUtil.CopyArray(combined, parsed, pending, 0, combined.Length - parsed);
                return parsed;
            } catch (Exception ex) {
                // ProcessingException and StreamException pass through unchanged; codes 447 and
                // 304 keep their code in the wrapper, and every other failure becomes a generic
                // PKCS7 error.
                if (ex is ProcessingException) {
                    throw;
                }
                if (ex is StreamException) {
                    throw;
                }
                if (ex is CodecException && ((CodecException)ex).R() == 447) {
                    throw new WrappedCodedException(ex, 447, "Missing data.");
                }
                if (ex is CodecException && ((CodecException)ex).R() == 304) {
                    throw new WrappedCodedException(ex, 304, CodecException.R(ex));
                }
                throw new WrappedCodedException(ex, ErrorCodes.w, "Signature is not a correct PKCS7 signature.");
            }
        }

        public VerificationOutput VerifyDetached(byte[] content, byte[] signature) {
            try {
                // A separate decoder with no verifier parses the whole signature at once, so the
                // streaming state of this instance is not used.
                Asn1Decoder signatureDecoder = new Asn1Decoder((VerifierBase)null);
                signatureDecoder.E(signature);
                // All six digests of the content are computed up front because the digest
                // algorithm is only known after parsing; progress is null, so the checkSignerChain
                // shortcut never applies here.
                return VerifyParsed(signatureDecoder, null, DigestCalculator.k("md5", content), DigestCalculator.k("sha1", content), DigestCalculator.k("sha-256", content), DigestCalculator.k("sha-384", content), DigestCalculator.k("sha-512", content), DigestCalculator.k("sha-224", content));
            } catch (Exception ex) {
                CodecException codecError = ex as CodecException;
                if (codecError != null) {
                    // The caught CodecException's code and text are kept in the wrapper; other
                    // exceptions get the generic code with text from CodecException.R.
                    throw new WrappedCodedException((Exception)codecError, codecError.R(), codecError.E());
                }
                throw new WrappedCodedException(ex, ErrorCodes.w, CodecException.R(ex));
            }
        }

        // Private methods
        private VerificationOutput VerifyParsed(Asn1Decoder signatureDecoder, ProgressListener progress, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest) {
            // A false bem flag on the decoder is reported as code 447, missing data.
            if (!signatureDecoder.bem) {
                throw new WrappedCodedException(447, "No more data.");
            }
            CmsSignedData signedData = signatureDecoder.i.e as CmsSignedData;
            if (signedData == null) {
                throw new WrappedCodedException(ErrorCodes.w, "Signature is not a correct PKCS7 signature.");
            }
            embeddedCerts = ExtractCertificates(signedData);
            // Throws when the SignedData holds no SignerInfo; one or more are accepted.
            if (signedData.cnm.i() <= 0) {
                throw new WrappedCodedException(ErrorCodes.w, "Message was signed by multiple signers, or none.");
            }
            // Exactly one digest algorithm must be listed, since VerifySigner compares every
            // signer against entry 0.
            if (signedData.cnf.i() != 1) {
                throw new WrappedCodedException(ErrorCodes.w, "Signed message contained multiple message digests, or else none.");
            }
            // With checkSignerChain and a progress listener the signers are only reported, and an
            // empty output is returned without checking any signature.
            if (checkSignerChain && progress != null) {
                ReportSigners(signedData);
                return new VerificationOutput();
            }
            // Logging failures are swallowed so a malformed field seen only by the dumps cannot
            // stop verification.
            try {
                LogCertificates(diagnostics, "VERIFY", signedData);
                LogSignerInfos(diagnostics, "VERIFY", signedData);
            } catch (Exception) {
            }
            // A single signer is verified directly so its error reaches the caller unchanged.
            if (signedData.cnm.i() == 1) {
                return VerifySigner(signatureDecoder, 0, progress, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
            }
            WrappedCodedException firstError = null;
            // The first signer that verifies wins; for example if signer 0 fails and signer 1
            // passes, signer 1's output is returned. If all fail, the error from signer 0 is
            // thrown.
            for (int index = 0; index < signedData.cnm.i(); index++) {
                try {
                    return VerifySigner(signatureDecoder, index, progress, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
                } catch (WrappedCodedException ex) {
                    if (index == 0) {
                        firstError = ex;
                    }
                }
            }
            throw firstError;
        }

        /// <summary>
        /// Reports the certificate of each signer to the listener.
        /// </summary>
        private void ReportSigners(CmsSignedData signedData) {
            // Starts as ByteConstants.M and is replaced whenever a certificate is found; it is not
            // reset between signers.
            byte[] certData = ByteConstants.M;
            for (int index = 0; index < signedData.cnm.i(); index++) {
                SignerInfo signer = (SignerInfo)signedData.cnm.k(index);
                string issuer = KeyParser.u(signer.h.j.O);
                string serialNumber = AsciiBytes.uj(signer.h.l.C);
                byte[] keyId = signer.R.C;
                CodecException[] error = new CodecException[1];
                // Only the embedded certificates are searched and store lookup is off, so error
                // stays unset and the throw below only guards the call's contract.
                ByteStream cert = FindSignerCertificate(issuer, serialNumber, keyId, embeddedCerts, false, diagnostics, error);
                if (error[0] != null) {
                    throw error[0];
                }
                if (cert != null) {
                    certData = cert.Df();
                }
                if (listener != null) {
                    // Reports to the listener field given to the constructor, not to the progress
                    // parameter of VerifyParsed.
                    listener.e(issuer, serialNumber, AsciiBytes.uj(keyId), certData);
                }
            }
        }

        public static void LogCertificates(DataSink log, string direction, CmsSignedData signedData) {
            // Same gate Log applies at level 2, checked once so nothing is formatted when the dump
            // would be discarded.
            if (log == null || log.H() < 2 || !log.S()) {
                return;
            }
            Log(log, 2, direction, "Certificate count: " + signedData.j.i());
            for (int index = 0; index < signedData.j.i(); index++) {
                CertificateChoice choice = (CertificateChoice)signedData.j.k(index);
                Log(log, 2, direction, "-----BEGIN Certificate " + index + "-----");
                // A choice holds either a plain certificate in x or an extended one in cnd; a
                // choice with neither only gets the begin and end markers.
                if (choice.x != null) {
                    Log(log, 2, direction, "CertInfoType Certificate");
                    LogTbsCertificate(log, direction, choice.x);
                } else if (choice.cnd != null) {
                    Log(log, 2, direction, "CertInfoType ExtendedCertificate");
                    CertificateBundle bundle = choice.cnd;
                    Log(log, 2, direction, "CMSVersion      : " + bundle.u.M.S);
                    LogTbsCertificate(log, direction, bundle.u.h);
                    Log(log, 2, direction, "UnauthAttributes: " + AsciiBytes.uj(bundle.u.cnb.C));
                    Log(log, 2, direction, "SignatureAlg    : " + bundle.R.l.i + " (" + KeyParser.SI(bundle.R.l.i) + ")");
                    Log(log, 2, direction, "SignatureVal    : (" + bundle.q.C.Length + " bytes) " + AsciiBytes.uj(bundle.q.C));
                }
                Log(log, 2, direction, "-----END Certificate " + index + "-----");
            }
        }

        /// <summary>
        /// Dumps the fields of one certificate body under the same level-2 gate.
        /// </summary>
        private static void LogTbsCertificate(DataSink log, string direction, TbsCertificate certificate) {
            if (log == null || log.H() < 2 || !log.S()) {
                return;
            }
            TbsCertificateBody body = certificate.k;
            Log(log, 2, direction, "Version          : " + ((VersionNumber)body.r.e).S);
            // The issuer name is passed through KeyParser.St, while the subject below is not.
            Log(log, 2, direction, "Issuer           : " + KeyParser.St(KeyParser.u(body.cmr.O)));
            Log(log, 2, direction, "SerialNumber     : " + AsciiBytes.uj(body.cmq.C));
            Log(log, 2, direction, "Subject          : " + KeyParser.u(body.F.O));
            Log(log, 2, direction, "ValidityFrom     : " + body.cms.L.L());
            Log(log, 2, direction, "ValidityTo       : " + body.cms.h.L());
            Log(log, 2, direction, "PublicKeyAlg     : " + body.h.n.l.i + KeyParser.Sa(body.h.n.l.i));
            // Optional fields are written only when their B() check is true.
            if (body.cmt.B()) {
                Log(log, 2, direction, "IssuerUniqueID   : " + AsciiBytes.uj(body.cmt.C));
            }
            if (body.y.B()) {
                Log(log, 2, direction, "SubjectUniqueID  : " + AsciiBytes.uj(body.y.C));
            }
            if (body.L.B()) {
                Log(log, 2, direction, "Extensions       : " + AsciiBytes.uj(body.L.C));
            }
            Log(log, 2, direction, "SignatureAlg     : " + certificate.cmx.l.i + " (" + KeyParser.SI(certificate.cmx.l.i) + ")");
            Log(log, 2, direction, "SignatureVal     : (" + certificate.H.C.Length + " bytes) " + AsciiBytes.uj(certificate.H.C));
        }

        public static void LogSignerInfos(DataSink log, string direction, CmsSignedData signedData) {
            if (log == null || log.H() < 2 || !log.S()) {
                return;
            }
            Log(log, 2, direction, "SignerInfo count : " + signedData.cnm.i());
            for (int index = 0; index < signedData.cnm.i(); index++) {
                SignerInfo signer = (SignerInfo)signedData.cnm.k(index);
                Log(log, 2, direction, "-----BEGIN SignerInfo " + index + "-----");
                Log(log, 2, direction, "CMSVersion   : " + signer.U.S);
                // A non-empty key identifier is shown instead of issuer and serial, matching how
                // the signer identifies its certificate.
                if (signer.R.C.Length > 0) {
                    Log(log, 2, direction, "SubjectKeyIdentifier : " + AsciiBytes.uj(signer.R.C));
                } else {
                    Log(log, 2, direction, "Issuer       : " + KeyParser.u(signer.h.j.O));
                    Log(log, 2, direction, "SerialNumber : " + AsciiBytes.uj(signer.h.l.C));
                }
                Log(log, 2, direction, "DigestAlg    : " + signer.x.l.i + " (" + HashAlgorithmNames.B(signer.x.l.i) + ")");
                if (signer.k.B()) {
                    for (int attrIndex = 0; attrIndex < signer.k.i(); attrIndex++) {
                        SignedAttribute attribute = (SignedAttribute)signer.k.k(attrIndex);
                        AttributeValue value = attribute.h.k(0);
                        // The message digest attribute holds an OCTET STRING, decoded here so the
                        // dump shows the digest bytes rather than the encoding.
                        if (attribute.v.i.Equals("1.2.840.113549.1.9.4")) {
                            OctetStringValue digest = new OctetStringValue();
                            digest.E(value.q());
                            Log(log, 2, direction, "Signed digest: " + AsciiBytes.uj(digest.C));
                        } else {
                            Log(log, 2, direction, "SignedAttr " + attrIndex + " : (" + attribute.v.i + ") " + AsciiBytes.uj(value.q()));
                        }
                    }
                }
                Log(log, 2, direction, "SignatureAlg : " + signer.H.l.i + " (" + KeyParser.SI(signer.H.l.i) + ") ");
                // RSASSA-PSS carries its hash, mask generation and salt length in the algorithm
                // parameters, so they are dumped as well.
                if (signer.H.l.i.Equals("1.2.840.113549.1.1.10")) {
                    RsaPssParameters pss = (RsaPssParameters)signer.H.Y;
                    Log(log, 2, direction, "PSS sigAlgorithm:     " + pss.E.l.i);
                    Log(log, 2, direction, "PSS maskGenAlgorithm: " + pss.u.H.l.i);
                    Log(log, 2, direction, "PSS saltLength:       " + pss.cmz.S);
                }
                Log(log, 2, direction, "SignatureVal : (" + signer.v.C.Length + " bytes) " + AsciiBytes.uj(signer.v.C));
                if (signer.V.B()) {
                    Log(log, 2, direction, "UnsignedAttrs:  (" + signer.V.C.Length + " bytes) " + AsciiBytes.uj(signer.V.C));
                }
                Log(log, 2, direction, "-----END SignerInfo " + index + "-----");
            }
        }

        /// <summary>
        /// Verifies the signature of the signer at the given index.
        /// </summary>
        private VerificationOutput VerifySigner(Asn1Decoder signatureDecoder, int signerIndex, ProgressListener progress, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest) {
            try {
                VerificationOutput output = new VerificationOutput();
                CmsSignedData signedData = (CmsSignedData)signatureDecoder.i.e;
                // Entry 0 is safe here because VerifyParsed has already required exactly one
                // digest algorithm.
                DigestAlgorithmId digestAlgorithm = (DigestAlgorithmId)signedData.cnf.k(0);
                SignerInfo signer = (SignerInfo)signedData.cnm.k(signerIndex);
                // The signer's digest algorithm must be the one the SignedData lists, or the
                // precomputed digest chosen below would belong to a different hash.
                if (!signer.x.l.i.Equals(digestAlgorithm.l.i)) {
                    throw new WrappedCodedException(ErrorCodes.L, "Mismatch in message digest algorithm information.");
                }
                output.SigningScheme = HashAlgorithmNames.R(signer.H.l.i);
                bool isPss = signer.H.l.i.Equals("1.2.840.113549.1.1.10");
                // -1 stands for no salt length, as used for every non-PSS signature.
                int saltLength = -1;
                if (isPss) {
                    RsaPssParameters pss = (RsaPssParameters)signer.H.Y;
                    saltLength = pss.cmz.S;
                } else if (requireRsaPss) {
                    throw new CodecException(ErrorCodes.B, "S/MIME message was not signed with RSASSA-PSS.");
                }
                // Accepts the listed RSA (1.2.840.113549.1.1.x) and EC (1.2.840.10045.x) signature
                // algorithm identifiers plus PSS; any other identifier is rejected before a
                // certificate is searched.
                bool knownAlgorithm = signer.H.l.i.Equals("1.2.840.113549.1.1.1") || signer.H.l.i.Equals("1.2.840.113549.1.1.4") || signer.H.l.i.Equals("1.2.840.113549.1.1.5") || signer.H.l.i.Equals("1.2.840.113549.1.1.11") || signer.H.l.i.Equals("1.2.840.113549.1.1.12") || signer.H.l.i.Equals("1.2.840.113549.1.1.13") || signer.H.l.i.Equals("1.2.840.113549.1.1.14") || signer.H.l.i.Equals("1.2.840.10045.2.1") || signer.H.l.i.Equals("1.2.840.10045.4.1") || signer.H.l.i.Equals("1.2.840.10045.4.3.1") || signer.H.l.i.Equals("1.2.840.10045.4.3.2") || signer.H.l.i.Equals("1.2.840.10045.4.3.3") || signer.H.l.i.Equals("1.2.840.10045.4.3.4") || isPss;
                if (!knownAlgorithm) {
                    throw new WrappedCodedException(ErrorCodes.L, "Message digest was encrypted with unknown algorithm: " + signer.H.l.i);
                }
                byte[] serialBytes = signer.h.l.C;
                // The serial text is upper-cased with the invariant culture so the error messages
                // and progress reports show one consistent form.
                string serialNumber = AsciiBytes.uj(serialBytes).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                byte[] signature = signer.v.C;
                LinkCollection names = signer.h.j.O.g;
                string issuer = "";
                // Rebuilds the issuer name as text, one "key=value" per attribute, joined by ", "
                // in the order the name is stored.
                for (int nameIndex = 0; nameIndex < names.u(); nameIndex++) {
                    RelativeName name = (RelativeName)names.M(nameIndex);
                    LinkCollection attributes = name.g;
                    for (int attrIndex = 0; attrIndex < attributes.u(); attrIndex++) {
                        AttributeTypeValue attribute = (AttributeTypeValue)attributes.M(attrIndex);
                        string key = attribute.i.i;
                        string value;
                        // Tag 30 values are decoded as UTF-16BE, tag 12 values with AsciiBytes.uV,
                        // and all other tags with AsciiBytes.ue.
                        if (attribute.S.e == 30) {
                            value = AsciiBytes.ev(attribute.S.C, "UTF-16BE");
                        } else if (attribute.S.e == 12) {
                            value = AsciiBytes.uV(attribute.S.C);
                        } else {
                            value = AsciiBytes.ue(attribute.S.C);
                        }
                        // Values with a comma are quoted so the joined text still splits
                        // correctly, for example O "A, B" becomes O="A, B".
                        if (value.IndexOf(",", StringComparison.Ordinal) >= 0) {
                            value = "\"" + value + "\"";
                        }
                        // Need to use same notation as the RDNParams
                        if (KeyParser.d(key) != null) {
                            key = KeyParser.d(key);
                        }
                        issuer = issuer + (issuer.Length > 0 ? ", " : "") + key + "=" + value;
                    }
                }
                byte[] keyId = signer.R.C;
                CodecException[] error = new CodecException[1];
                Log(diagnostics, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + signerCerts.u());
                // SignerCerts are searched first and may use a certificate store; the embedded
                // certificates are tried only when SignerCerts is empty.
                ByteStream cert = FindSignerCertificate(issuer, serialNumber, keyId, signerCerts, true, diagnostics, error);
                if (cert == null && signerCerts.u() == 0) {
                    Log(diagnostics, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + KeyParser.St(issuer) + ")");
                    cert = FindSignerCertificate(issuer, serialNumber, keyId, embeddedCerts, false, diagnostics, error);
                }
                if (progress != null) {
                    // The progress listener is told which certificate the signer needs before any
                    // failure is thrown, with ByteConstants.M as the data when none was found.
                    byte[] certData = AsciiBytes.uK(cert == null ? ByteConstants.M : cert.Dm());
                    progress.e(issuer, serialNumber, AsciiBytes.uj(keyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), certData);
                }
                if (cert == null) {
                    Log(diagnostics, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
                    // A final pass over SignerCerts, with store lookup, runs whenever both earlier
                    // searches failed.
                    cert = FindSignerCertificate(issuer, serialNumber, keyId, signerCerts, true, diagnostics, error);
                }
                if (cert == null) {
                    // A store lookup failure takes precedence; otherwise the message says whether
                    // given certificates did not match, none existed anywhere, or the embedded
                    // ones did not match.
                    if (error[0] != null) {
                        throw error[0];
                    }
                    if (signerCerts != null && signerCerts.u() > 0) {
                        throw new WrappedCodedException(ErrorCodes.R, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    if (embeddedCerts == null || embeddedCerts.u() == 0) {
                        throw new WrappedCodedException(ErrorCodes.Y, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serialNumber + ".");
                    }
                    throw new WrappedCodedException(ErrorCodes.R, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serialNumber + ".");
                }
                Log(diagnostics, 1, "VERIFY", "Matched Issuer      : " + KeyParser.St(issuer));
                Log(diagnostics, 1, "VERIFY", "Matched SerialNumber: " + AsciiBytes.uj(signer.h.l.C));
                // Collect the certificates that follow the one that verified
                bool matched = false;
                // Embedded certificates after the matched one, compared by their Dr() value, are
                // added to collectedSigners; for example with embedded [A, B, C] and B matched,
                // only C is added.
                for (int certIndex = 0; certIndex < embeddedCerts.u(); certIndex++) {
                    ByteStream candidate = (ByteStream)embeddedCerts.M(certIndex);
                    if (matched) {
                        collectedSigners.Add(candidate);
                    }
                    if (candidate.Dr().Equals(cert.Dr())) {
                        matched = true;
                    }
                }
                // Do the chain verification
                if (validateChain) {
                    string[] warning = new string[1];
                    string[] failure = new string[1];
                    LinkCollection chain = new LinkCollection();
                    // The chain is built from every entry in collectedSigners, including entries
                    // from earlier calls.
                    for (int certIndex = 0; certIndex < collectedSigners.u(); certIndex++) {
                        chain.Add(AsciiBytes.uR(((ByteStream)collectedSigners.M(certIndex)).DD()));
                    }
                    // Any result other than ResultCodes.V fails with code 280 and the failure
                    // text; a warning alone is only reported to progress.
                    uint result = KeyParser.e(cert, chain, "", "", 0, null, null, warning, failure);
                    if (progress != null && !AsciiBytes.uT(warning[0])) {
                        progress.TP(280, warning[0]);
                    }
                    if (result != ResultCodes.V) {
                        throw new CodecException(280, failure[0]);
                    }
                }
                // Compare the message digests
                TbsCertificate certificate = new TbsCertificate();
                certificate.E(cert.Dm());
                AttributeValue publicKey = certificate.k.h.y;
                // The digest algorithm selects which precomputed digest is used; the names stored
                // in output use the dashed form, for example "sha256" becomes "sha-256".
                string hashName = HashAlgorithmNames.u(digestAlgorithm.l.i);
                if (hashName.Equals("md5")) {
                    output.HashAlgorithm = "md5";
                    output.DigestBytes = md5Digest;
                } else if (hashName.Equals("sha1")) {
                    output.HashAlgorithm = "sha1";
                    output.DigestBytes = sha1Digest;
                } else if (hashName.Equals("sha256")) {
                    output.HashAlgorithm = "sha-256";
                    output.DigestBytes = sha256Digest;
                } else if (hashName.Equals("sha384")) {
                    output.HashAlgorithm = "sha-384";
                    output.DigestBytes = sha384Digest;
                } else if (hashName.Equals("sha512")) {
                    output.HashAlgorithm = "sha-512";
                    output.DigestBytes = sha512Digest;
                } else if (hashName.Equals("sha224")) {
                    output.HashAlgorithm = "sha-224";
                    output.DigestBytes = sha224Digest;
                } else {
                    throw new WrappedCodedException(ErrorCodes.w, "Unsupported hash algorithm: " + digestAlgorithm.l.i);
                }
                // The content digest, taken from the chosen precomputed value through
                // AsciiBytes.R.
                byte[] computedHash = AsciiBytes.R(output.DigestBytes);
                Log(diagnostics, 2, "VERIFY", "Computed hash: " + AsciiBytes.uj(computedHash));
                byte[] signedHash = null;
                // When signer.k.r is false the content digest itself is what was signed; otherwise
                // the signature covers the hash of the signed attributes.
                if (!signer.k.r) {
                    signedHash = computedHash;
                } else {
                    byte[] signedAttributes = signer.k.q();
                    // Replaces the first tag byte with 49, the DER SET OF tag, because CMS hashes
                    // the signed attributes as a SET OF and not with the implicit tag they carry
                    // in the SignerInfo.
                    signedAttributes[0] = 49;
                    signedHash = DigestBytes(signedAttributes, digestAlgorithm.l.i);
                    // Verify that message digest matches.
                    bool digestFound = false;
                    for (int attrIndex = 0; attrIndex < signer.k.i(); attrIndex++) {
                        SignedAttribute attribute = (SignedAttribute)signer.k.k(attrIndex);
                        AttributeSet values;
                        if (attribute.v.i.Equals("1.2.840.113549.1.9.4")) {
                            values = attribute.h;
                            // The message digest attribute must hold exactly one value; zero or
                            // several values are rejected.
                            if (values.i() != 1) {
                                throw new WrappedCodedException(ErrorCodes.w, "Could not find Message Digest in authenticatedAttributes.");
                            }
                            AttributeValue value = values.k(0);
                            OctetStringValue digest = new OctetStringValue();
                            digest.E(value.q());
                            // The signed digest must equal the computed content digest byte for
                            // byte, which ties the signed attributes to the content.
                            if (!CompareDigests(digest.C, computedHash)) {
                                throw new WrappedCodedException(ErrorCodes.w, "Message digest mismatch in signature.");
                            }
                            digestFound = true;
                        } else if (attribute.v.i.Equals("1.2.840.113549.1.9.15")) {
                            values = attribute.h;
                            // The capability and ExtraText attributes are optional and only their
                            // first value is read.
                            if (values.i() >= 1) {
                                AttributeValue value = values.k(0);
                                output.Capabilities = ParseCapabilities(value.C);
                            }
                        } else if (attribute.v.i.Equals("1.2.840.113549.1.9.5")) {
                            values = attribute.h;
                            if (values.i() >= 1) {
                                AttributeValue value = values.k(0);
                                SignedAttributeReader reader = new SignedAttributeReader();
                                reader.E(value.q());
                                try {
                                    output.ExtraText = reader.L();
                                } catch (CodecException ex) {
                                    if (progress != null) {
                                        progress.TP(ErrorCodes.B, ex.E());
                                    }
                                    Log(diagnostics, 1, "VERIFY", ex.E());
                                }
                            }
                        }
                    }
                    // Once signed attributes are present, a missing message digest attribute
                    // fails, since otherwise the content would not be covered.
                    if (!digestFound) {
                        throw new WrappedCodedException(ErrorCodes.w, "Unable to find message digest in signature.");
                    }
                }
                object verificationKey = null;
                // An EC public key needs its domain parameters from the algorithm parameters; any
                // other key is read as an RSA modulus and exponent.
                if (certificate.k.h.n.l.i.Equals("1.2.840.10045.2.1")) {
                    EcDomainWriter ecKey = new EcDomainWriter();
                    ecKey.u(((AlgorithmParameters)certificate.k.h.n.Y).i);
                    ecKey.L(publicKey.C);
                    verificationKey = ecKey;
                } else {
                    RsaPublicKeyInfo rsaKey = (RsaPublicKeyInfo)publicKey;
                    verificationKey = new System.Security.Cryptography.RSAParameters() { Exponent = rsaKey.c.C, Modulus = rsaKey.A.C };
                }
                // The check is retried with the last argument false, so a signature passing under
                // either setting is accepted.
                bool valid = AsymmetricKeys.y(verificationKey, signature, signedHash, hashName, isPss, hashName, saltLength, true);
                if (!valid) {
                    valid = AsymmetricKeys.y(verificationKey, signature, signedHash, hashName, isPss, hashName, saltLength, false);
                }
                if (!valid) {
                    throw new WrappedCodedException(ErrorCodes.w, "Signature is not valid!");
                }
                // The output carries the matched certificate as its Content.
                output.Content = cert;
                Log(diagnostics, 2, "VERIFY", "Matched SignerInfo index: " + signerIndex);
                return output;
            } catch (Exception ex) {
                // Any failure, including those thrown inside this method, is rethrown wrapped; a
                // CodecException keeps its code and message.
                CodecException codecError = ex as CodecException;
                if (codecError != null) {
                    throw new WrappedCodedException((Exception)codecError, codecError.R(), codecError.E());
                }
                throw new WrappedCodedException(ex, ErrorCodes.w, CodecException.R(ex));
            }
        }

        /// <summary>
        /// Collects the certificates contained in the signed data.
        /// </summary>
        private LinkCollection ExtractCertificates(CmsSignedData signedData) {
            // Certificates come back in the order stored in the SignedData, which VerifySigner
            // relies on when collecting those after the match.
            LinkCollection certificates = new LinkCollection();
            for (int index = 0; index < signedData.j.i(); index++) {
                CertificateChoice choice = (CertificateChoice)signedData.j.k(index);
                if (choice.x != null) {
                    certificates.Add(new ByteStream(choice.x.q()));
                } else if (choice.cnd != null) {
                    certificates.Add(new ByteStream(choice.cnd.u.h.q()));
                } else if (listener != null) {
                    listener.TP(ErrorCodes.w, "Signed content contained an empty certificate.");
                }
            }
            return certificates;
        }

        private ByteStream FindSignerCertificate(string issuer, string serialNumber, byte[] keyId, LinkCollection certificates, bool searchStores, DataSink log, CodecException[] error) {
            // Returns null on a null or empty list without setting error, so the caller falls
            // through to its other searches.
            if (certificates == null || certificates.u() == 0) {
                return null;
            }
            ByteStream found = null;
            // The issuer is passed through KeyParser.St once so each comparison uses the same form
            // as the candidate's St() value.
            issuer = KeyParser.St(issuer);
            int index;
            ByteStream candidate;
            for (index = 0; index < certificates.u(); index++) {
                candidate = (ByteStream)certificates.M(index);
                if (log != null && log.H() >= 2 && log.S()) {
                    DebugWriter writer = new DebugWriter();
                    writer.J("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] { KeyParser.St(candidate.DN()), candidate.Dr() });
                    writer.S("SignerInfo issuer: %s, serialNumber: %s", new object[] { KeyParser.St(issuer), serialNumber });
                    Log(log, 2, "VERIFY", writer.C());
                }
                string candidateSerial = candidate.Dr();
                // An odd-length candidate serial gets a leading "0" so it aligns with whole bytes,
                // for example "ABC" becomes "0ABC".
                candidateSerial = candidateSerial.Length % 2 == 1 ? "0" + candidateSerial : candidateSerial;
                // A candidate matches either on equal issuer and serial bytes or, when the signer
                // gave a key identifier, on CompareDigests of that identifier against the
                // candidate's Db() value.
                if (candidate != null && (KeyParser.St(candidate.DN()).Equals(issuer) && KeyParser.BytesEqual(AsciiBytes.uA(serialNumber), AsciiBytes.uA(candidateSerial)) || keyId != null && keyId.Length > 0 && CompareDigests(candidate.Db(), keyId))) {
                    found = candidate;
                    break;
                }
            }
            // When nothing matched, a candidate whose DH() is "*" acts as a wildcard and is
            // resolved with n(issuer, serialNumber).
            if (searchStores && found == null) {
                for (index = 0; index < certificates.u(); index++) {
                    candidate = (ByteStream)certificates.M(index);
                    if (candidate != null && candidate.DH().Equals("*")) { // Match any
                        try {
                            candidate.n(issuer, serialNumber);
                        } catch (Exception) {
                            // Any failure in that lookup is returned through error[0] with a null
                            // result, and the search stops there.
                            error[0] = new WrappedCodedException(ErrorCodes.R, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serialNumber + ".");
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
        /// Returns the distinct capability names listed in the encoded attribute.
        /// </summary>
        private static string ParseCapabilities(byte[] data) {
            LinkCollection names = new LinkCollection();
            // The input is a run of concatenated encoded elements; each pass cuts one element off
            // the front, and parsing stops on a W() value without bit 16 or on an element that
            // claims more bytes than remain.
            while (data.Length > 0) {
                AsnReader reader = new AsnReader(data);
                reader.QW();
                if ((reader.W() & 16) != 16) {
                    break;
                }
                if (reader.Qb() + reader.u() > data.Length) {
                    break;
                }
                // The element length is the header length Qb() plus content length u().
                byte[] element = new byte[reader.Qb() + reader.u()];
                byte[] rest = new byte[data.Length - element.Length];
                SystemUtil.CopyArray(data, 0, element, 0, element.Length);
                SystemUtil.CopyArray(data, element.Length, rest, 0, rest.Length);
                data = rest;
                reader = new AsnReader(element);
                reader.h();
                string oid = reader.Qu();
                string name = KeyParser.Sa(oid);
                bool exists = false;
                // Duplicate names are dropped, so identifiers mapping to x, y, x give the result
                // "x,y".
                for (int index = 0; index < names.u(); index++) {
                    if (names.M(index).Equals(name)) {
                        exists = true;
                        break;
                    }
                }
                if (!exists) {
                    names.Add(name);
                }
            }
            string result = "";
            // Names are joined with commas and no spaces; no elements give an empty string.
            for (int index = 0; index < names.u(); index++) {
                if (index == 0) {
                    result += names.M(index);
                } else {
                    result += "," + names.M(index);
                }
            }
            return result;
        }

        /// <summary>
        /// Buffers encapsulated content and passes it on once the buffer is full.
        /// </summary>
        public void ProcessContentChunk(byte[] data, int offset, int count) {
            // Chunks accumulate until the buffer would be filled; for example 60000 buffered plus
            // a 5536-byte chunk reaches 65536, which is not below the size, so all 65536 bytes are
            // hashed and written at once.
            if (bufferedCount + count < contentBuffer.Length) {
                SystemUtil.CopyArray(data, offset, contentBuffer, bufferedCount, count);
                bufferedCount += count;
            } else {
                // A fresh array holds buffered and new bytes together, so a chunk larger than the
                // buffer is handled in one pass.
                byte[] content = new byte[bufferedCount + count];
                SystemUtil.CopyArray(contentBuffer, 0, content, 0, bufferedCount);
                SystemUtil.CopyArray(data, offset, content, bufferedCount, count);
                UpdateDigests(content, 0, content.Length);
                if (diagnostics != null && diagnostics.H() >= 3) {
                    Log(diagnostics, 3, "VERIFY", "Encapsulated content : " + AsciiBytes.uj(content));
                }
                mimeHandler.WriteSigned(content, 0, content.Length, false);
                // Bytes still buffered below the threshold stay in contentBuffer until a later
                // call crosses it.
                bufferedCount = 0;
            }
        }

        /// <summary>
        /// Parses out the micalg and boundary parameters from the content type.
        /// </summary>
        /// <param name="contentType">
        /// The raw content type header.
        /// </param>
        /// <param name="micalg">
        /// The output array for the micalg hash function.
        /// </param>
        /// <param name="boundaryName">
        /// The output array for the boundary.
        /// </param>
        private void ParseContentType(string contentType, string[] micalg, string[] boundaryName) {
            // Both outputs start empty, so a missing Content-Type header or parameter leaves "".
            micalg[0] = boundaryName[0] = "";
            LinkCollection headers = new LinkCollection();
            HeaderParser.M(headers, contentType);
            for (int index = 0; index < headers.u(); index++) {
                HeaderEntry header = (HeaderEntry)headers.R(index);
                // Only Content-Type headers are read; any other header is skipped.
                if (!header.B("Content-Type")) {
                    continue;
                }
                if (!(micalg[0].Length > 0 && boundaryName[0].Length > 0)) {
                    string value = header.L();
                    int separator = value.IndexOf(';');
                    // Parameters follow the first ';', which must not be the first character.
                    if (separator > 0) {
                        LinkCollection parameters = HeaderParameters.L(AsciiBytes.eq(value, separator + 1).Trim());
                        // The first non-empty micalg and boundary win; later Content-Type headers
                        // only fill the one still missing.
                        if (micalg[0].Length <= 0) {
                            micalg[0] = HeaderParameters.C(parameters, "micalg");
                        }
                        if (boundaryName[0].Length <= 0) {
                            boundaryName[0] = HeaderParameters.C(parameters, "boundary");
                        }
                    }
                }
                if (micalg[0].Length > 0 && boundaryName[0].Length > 0) {
                    break;
                }
            }
        }

        /// <summary>
        /// Both null counts as equal, one null as unequal; otherwise the arrays must match in
        /// length and in every byte, and the loop stops at the first difference.
        /// </summary>
        public static bool CompareDigests(byte[] first, byte[] second) {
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

        private static byte[] DigestBytes(byte[] data, string algorithmOid) {
            try {
                // The OID is mapped to a hash name through HashAlgorithmNames.B and the whole
                // array is hashed at once.
                return DigestCalculator.k(HashAlgorithmNames.B(algorithmOid), data);
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new CodecException(ex);
            }
        }

        private void UpdateDigests(byte[] data) {
            UpdateDigests(data, 0, data.Length);
        }

        /// <summary>
        /// Calculates the message digests on the input bytes.
        /// </summary>
        private void UpdateDigests(byte[] data, int offset, int count) {
            try {
                // The same range is fed to every hash that exists, so all running digests cover
                // the same bytes in the same order.
                if (md5 != null) {
                    md5.TransformBlock(data, offset, count, data, offset);
                }
                if (sha1 != null) {
                    sha1.TransformBlock(data, offset, count, data, offset);
                }
                if (sha256 != null) {
                    sha256.TransformBlock(data, offset, count, data, offset);
                }
                if (sha384 != null) {
                    sha384.TransformBlock(data, offset, count, data, offset);
                }
                if (sha512 != null) {
                    sha512.TransformBlock(data, offset, count, data, offset);
                }
                if (sha224 != null) {
                    sha224.TransformBlock(data, offset, count, data, offset);
                }
            } catch (Exception) {
                // Any failure in any hash is turned into one CodecException with code L.
                throw new CodecException(ErrorCodes.L, "Unable to calculate message digest.");
            }
        }

        /// <summary>
        /// Normalizes the line endings of the content.
        /// </summary>
        private static byte[] NormalizeLineEndings(byte[] data) {
            // Null or empty input is returned as it is.
            if (data == null || data.Length == 0) {
                return data;
            }
            ByteBuilder builder = new ByteBuilder();
            builder.O(data);
            // Two passes on the same builder: every ByteConstants.t becomes ByteConstants.f, then
            // every CR CR LF in that result also becomes ByteConstants.f, so the order of the
            // passes matters.
            builder.X(ByteConstants.t, ByteConstants.f);
            builder.X(new byte[] { 13, 13, 10 }, ByteConstants.f);
            return builder.C();
        }

        /// <summary>
        /// Writes a message if the log is enabled for the given level.
        /// </summary>
        private static void Log(DataSink log, int level, string direction, string message) {
            // The message is written only when the log exists, H() is at least the level, and S()
            // is true.
            if (log != null && log.H() >= level && log.S()) {
                log.x(level, message, direction);
            }
        }
    }
}
