/*
 * Unwraps an S/MIME message one layer at a time and writes the innermost content to an output
 * stream. It can also compute a digest and insist that the message was encrypted or signed.
 * ProcessMimeStream reads a whole stream and ProcessPayload takes pushed chunks; both send
 * ciphertext to a CmsDecryptor when the headers or a setter call for decryption, and otherwise
 * pass bytes into DecryptBody, which flows on through DecompressBody, VerifyBody and
 * WriteDecodedBody. Each of those methods starts a MimeDecodingSink or SignedMimeVerifier when
 * currentHeaders call for one and hands it the bytes, or else passes them on to the next method.
 * Starting a stage clears currentHeaders, ExtractHeaders then buffers bytes until the next header
 * block is read, and one found-flag per layer records progress. Most setters only store a field
 * that is read when a stage object is built or a chunk arrives, so they must be called before data
 * flows.
 */
namespace DataProvider {
    /// <summary>
    /// No method here clears the stage objects (decryptor, decompressor, verifier) or the
    /// header-found flags once they are set, so all pipeline state belongs to the single message
    /// being decoded.
    /// </summary>
    internal sealed class SecureMimeDecoder : ComponentBase, ISecureMimeHost {
        /// <summary>
        /// Chains to the full constructor with auto-detection, required encryption and required
        /// signature all turned off.
        /// </summary>
        internal SecureMimeDecoder(LogSinkBase logSink, object owner, StreamWrapper output) : this(logSink, owner, output, false, false, false) {
        }
        /// <summary>
        /// Same as the short form, but lets the caller turn on detection of enveloped and signed
        /// layers from their headers.
        /// </summary>
        internal SecureMimeDecoder(LogSinkBase logSink, object owner, StreamWrapper output, bool autoDetect) : this(logSink, owner, output, autoDetect, false, false) {
        }
        /// <summary>
        /// The two require flags are checked later: requireEncryption when the first body bytes
        /// arrive unencrypted, and requireSignature when the first bytes reach DecompressBody
        /// without a signed layer.
        /// </summary>
        internal SecureMimeDecoder(LogSinkBase logSink, object owner, StreamWrapper output, bool autoDetect, bool requireEncryption, bool requireSignature) : base(owner) {
            this.logSink = logSink;
            this.output = output;
            this.autoDetect = autoDetect;
            this.requireEncryption = requireEncryption;
            this.requireSignature = requireSignature;
        }
        public void SetRequiredAlgorithms(string algorithms) {
            requiredAlgorithms = algorithms;
        }
        public void SetIgnoreInvalidCerts(bool value) {
            ignoreInvalidCerts = value;
        }
        /// <summary>
        /// Returns an empty array when hashAlgorithm is 0. Otherwise it returns StringHelper.s
        /// applied to computedDigest, which holds the verifier's message digest when verification
        /// ran and otherwise the local digest's result from CompleteDigest.
        /// </summary>
        public byte[] GetComputedDigest() {
            return hashAlgorithm != 0 ? StringHelper.s(computedDigest, false) : new byte[0];
        }
        public void SetHashAlgorithm(int algorithm) {
            hashAlgorithm = algorithm;
        }
        /// <summary>
        /// Before a decryptor exists the certificate is only stored and used when one is built. If
        /// a decryptor already exists, a non-null certificate is also added to it as a recipient,
        /// and ArchiveException 10222 is thrown when the certificate's XE() call returns false.
        /// </summary>
        public void SetRecipientCert(CertStoreSettings cert) {
            recipientCert = cert;
            if (decryptor != null && cert != null) {
                if (!cert.XE()) {
                    throw new ArchiveException(10222, "No digital id was specified.");
                }
                decryptor.AddRecipient(cert);
            }
        }
        public void SetRolloverCert(CertStoreSettings cert) {
            rolloverCert = cert;
        }
        public string GetCompressedBody() {
            return compressedHeaders;
        }
        public byte[] GetSinkBytes() {
            // Returns null until WriteDecodedBody has swapped output for a MimePartStream, which
            // happens only when pendingOutputStart was set; the three getters below fall back to
            // empty strings in the same case.
            MimePartStream part = output as MimePartStream;
            return part != null ? part.GetExtractedBytes() : null;
        }
        public string GetSinkText() {
            MimePartStream part = output as MimePartStream;
            return part != null ? part.GetContentType() : "";
        }
        public string GetSinkType() {
            MimePartStream part = output as MimePartStream;
            return part != null ? part.GetContentName() : "";
        }
        public string GetSinkName() {
            MimePartStream part = output as MimePartStream;
            return part != null ? part.GetSavedPath() : "";
        }
        public void SetOverwriteOutput(bool value) {
            overwriteOutput = value;
        }
        public void SetOutputFileName(string fileName) {
            outputFileName = fileName;
        }
        public void SetLogger(Logger log) {
            logger = log;
        }
        public void SetDecryptionStarted(bool value) {
            decrypting = value;
        }
        public void SetAllowEmptyHeaders(bool value) {
            allowEmptyHeaders = value;
        }
        public void SetRequireValidChain(bool value) {
            requireValidChain = value;
        }
        public void SetCheckRevocation(bool value) {
            checkRevocation = value;
        }
        public string GetDecryptionInputHeaders() {
            return decryptionInputHeaders;
        }
        public string GetDecryptionReport() {
            return contentAlgorithm;
        }
        /// <summary>
        /// Upper-cases the identifier with the invariant culture and maps it to a cipher name. RC2
        /// needs a key size of 40, 64 or 128 bits to match; AES, 3DES and DES ignore keyBits. Any
        /// unmatched input is returned upper-cased, so ("1.2.840.113549.3.2", 56) comes back as the
        /// identifier itself.
        /// </summary>
        public static string GetCipherAlgorithmName(string oid, int keyBits) {
            oid = oid.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (oid.Equals("1.2.840.113549.3.2") && keyBits == 40) {
                return "RC2CBC40";
            }
            if (oid.Equals("1.2.840.113549.3.2") && keyBits == 64) {
                return "RC2CBC64";
            }
            if (oid.Equals("1.2.840.113549.3.2") && keyBits == 128) {
                return "RC2CBC128";
            }
            if (oid.Equals("2.16.840.1.101.3.4.1.2")) {
                return "AESCBC128";
            }
            if (oid.Equals("2.16.840.1.101.3.4.1.22")) {
                return "AESCBC192";
            }
            if (oid.Equals("2.16.840.1.101.3.4.1.42")) {
                return "AESCBC256";
            }
            if (oid.Equals("1.2.840.113549.3.7")) {
                return "3DES";
            }
            if (oid.Equals("1.3.14.3.2.7")) {
                return "DES";
            }
            return oid;
        }
        public string GetDecryptorMetadata() {
            return keyAlgorithm;
        }
        public string GetOriginalHeaders() {
            return currentHeaders;
        }
        public void SetAllowPartialRead(bool value) {
            allowPartialRead = value;
        }
        public void SetPendingOutputStart(bool value) {
            pendingOutputStart = value;
        }
        public void SetRecipientCertName(string name) {
            recipientCertName = name;
        }
        public void SetRecipientCertFile(string fileName) {
            recipientCertFile = fileName;
        }
        public string GetVerifyHeaders() {
            return verifyHeaders;
        }
        public string GetCertificateInfo() {
            return certificateInfo;
        }
        public void SetVerificationStarted(bool value) {
            verifying = value;
        }
        public CertStoreSettings GetVerifierCertificate() {
            return verifier != null ? verifier.GetSigningCertificate() : null;
        }
        /// <summary>
        /// Stores the list and, if verification has already started, pushes it into the live
        /// verifier as well; otherwise the list is handed over when DecompressBody creates the
        /// verifier.
        /// </summary>
        public void SetSignerCertificates(ItemList certs) {
            signerCertificates = certs;
            if (verifier != null) {
                verifier.SetSignerCertificates(certs);
            }
        }
        /// <summary>
        /// Creates the list on first use, then re-sends the whole list through
        /// SetSignerCertificates so that a running verifier sees the addition.
        /// </summary>
        public void AddSignerCertificate(CertStoreSettings cert) {
            if (signerCertificates == null) {
                signerCertificates = new ItemList();
            }
            signerCertificates.Add(cert);
            SetSignerCertificates(signerCertificates);
        }
        public string GetSignatureAlgorithm() {
            return signatureAlgorithm;
        }
        public string GetSignerInfo() {
            return signerInfo;
        }
        public ItemList GetSignerCertList() {
            return signerCertList;
        }
        public void SetAllowLegacySignatures(bool value) {
            allowLegacySignatures = value;
        }
        public void SetRequireIntegrityCheck(bool value) {
            requireIntegrityCheck = value;
        }
        public void SetCheckCertChain(bool value) {
            checkCertChain = value;
        }
        public void SetOutputBufferSize(int size) {
            outputBufferSize = size;
        }
        public void SetStreamingDecrypt(bool value) {
            streamingDecrypt = value;
        }
        public bool IsAuthenticated() {
            return authenticated;
        }
        public void SetDetectChunkedTransfer(bool value) {
            detectChunkedTransfer = value;
        }
        public void SetAllowTransferDecoding(bool value) {
            allowTransferDecoding = value;
        }
        public void SetPreserveTimestamps(bool value) {
            preserveTimestamps = value;
        }
        /// <summary>
        /// Push-mode entry point. A non-final call feeds its bytes into the pipeline. A call with
        /// final set skips the buffer entirely and runs only the finishing steps, so the last data
        /// must arrive in an earlier non-final call.
        /// </summary>
        public void ProcessPayload(byte[] buffer, int offset, int count, bool final) {
            if (!final) {
                // decrypting is set only by SetDecryptionStarted on this path; ProcessPayload
                // never inspects headers for auto-detection.
                if (decrypting) {
                    // The decryptor is built lazily on the first non-final chunk and reused for
                    // every later chunk, with the same setup that ProcessMimeStream performs.
                    if (decryptor == null) {
                        decryptor = new CmsDecryptor(logSink, this, recipientCert, recipientCertName, recipientCertFile);
                        decryptor.SetAllowRandomKey(streamingDecrypt);
                        decryptor.SetRequireOaep(requireIntegrityCheck);
                        decryptor.SetLogger(logger);
                        if (rolloverCert != null) {
                            decryptor.AddRecipient(rolloverCert);
                        }
                        // Each certificate is summarised from its XW, Xn and Rz values for the
                        // .input log, and written as "Null" when absent.
                        string certText = recipientCert != null
                            ? "Issuer(" + recipientCert.XW() + ") SeriNum(" + recipientCert.Xn() + ") Subject(" + recipientCert.Rz() + ")"
                            : "Null";
                        string rolloverText = rolloverCert != null
                            ? "Issuer(" + rolloverCert.XW() + ") SeriNum(" + rolloverCert.Xn() + ") Subject(" + rolloverCert.Rz() + ")"
                            : "Null";
                        LogText(".input", "==Decryptor==\r\n   Cert         : " + certText
                            + "\r\n   RecipientCert: " + recipientCertName
                            + "\r\n   RecipCertFile: " + recipientCertFile
                            + "\r\n   RolloverCert : " + rolloverText);
                        // Clearing the headers makes the header block inside the decrypted content
                        // the one that ExtractHeaders reads next. InitDigest restarts the digest
                        // so that it covers only the inner content.
                        currentHeaders = "";
                        InitDigest();
                    }
                    decryptor.ProcessInput(buffer, offset, count);
                } else {
                    // With no decryption, the first unencrypted chunk fails at once under
                    // requireEncryption (code 773) before any bytes reach the pipeline.
                    if (requireEncryption) {
                        throw new ArchiveException(773, "Encryption was expected, and an unencrypted message was received.");
                    }
                    DecryptBody(buffer, offset, count, false);
                }
            }
            // Finishing order matters: the decryptor flushes first, then a decompressor that sits
            // outside the signature, then the verifier, then a decompressor inside the signature.
            // Each stage's final output therefore reaches the stage after it before that stage
            // finishes.
            if (final) {
                if (decryptor != null) {
                    LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
                    decryptor.Finish();
                    LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
                    LogMessage(logger, 1, "Finished decrypting");
                    // These results can be read only after Finish; GetDecryptionReport and
                    // GetDecryptorMetadata return the first two, and IsAuthenticated returns the
                    // value from IsRandomKeyUsed.
                    contentAlgorithm = decryptor.GetContentAlgorithm();
                    keyAlgorithm = decryptor.GetKeyAlgorithm();
                    authenticated = decryptor.IsRandomKeyUsed();
                    keyBitLength = decryptor.GetKeyBitLength();
                }
                if (!decompressAfterVerify && decompressor != null) {
                    decompressor.Finish();
                    LogMessage(logger, 1, "Finished decompressing");
                }
                // The verifier's outputs are copied into fields for the getters. When
                // requiredAlgorithms passes the StringHelper.yC test, the signature's hash
                // algorithm is checked and a mismatch throws 10194.
                if (verifier != null) {
                    verifier.FinishVerification();
                    LogMessage(logger, 1, "Finished verifying");
                    signatureAlgorithm = verifier.GetHashAlgorithmName();
                    signerCertList = verifier.GetMatchedCertificates();
                    computedDigest = verifier.GetMessageDigest();
                    certificateInfo = verifier.GetSmimeCapabilities();
                    signerInfo = verifier.GetSignatureAlgorithmName();
                    signingTime = verifier.GetSigningTime();
                    if (!StringHelper.yC(requiredAlgorithms)) {
                        CheckRequiredAlgorithms();
                    }
                }
                if (decompressAfterVerify && decompressor != null) {
                    decompressor.Finish();
                    LogMessage(logger, 1, "Finished decompressing");
                }
                // When a signature was verified, computedDigest already holds the verifier's
                // message digest, so the local digest is completed only for unsigned content.
                if (!verifying) {
                    CompleteDigest();
                }
                this.fy();
                // Only flushes; closing the output is left to FlushOutput. An IOException here
                // becomes ArchiveException 304.
                if (output != null) {
                    try {
                        output.FlushStream();
                    } catch (System.IO.IOException ex) {
                        throw new ArchiveException(304, "Error writing data (" + ArchiveException.r(ex, true) + ").");
                    }
                }
            }
        }
        /// <summary>
        /// Pull-mode entry point: takes the outer headers separately, reads the body to the end and
        /// runs the finishing steps itself, so ProcessPayload is not needed alongside it.
        /// </summary>
        public void ProcessMimeStream(string headers, StreamWrapper input) {
            inputHeaders = headers;
            // The match needs the exact lower-cased text "\r\ntransfer-encoding: chunked\r\n",
            // with one space and a preceding CRLF, so a chunked header on the very first line of
            // headers does not trigger wrapping the input in Base64DecodingStream.
            if (detectChunkedTransfer && inputHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("\r\ntransfer-encoding: chunked\r\n")) {
                input = new Base64DecodingStream(input);
            }
            // With no decryption, these outer headers stay in currentHeaders and decide whether
            // DecryptBody starts decompression or DecompressBody starts verification.
            currentHeaders = headers;
            LogText(".input", "==Headers==\r\n" + headers);
            string lowerHeaders = currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Decryption starts when it was forced by SetDecryptionStarted, or when auto-detection
            // finds both substrings in the lower-cased headers. For example, "Content-Type:
            // application/pkcs7-mime; smime-type=enveloped-data" matches.
            if (decrypting || (autoDetect
                    && lowerHeaders.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) != -1
                    && lowerHeaders.IndexOf("enveloped-data", System.StringComparison.Ordinal) != -1)) {
                LogMessage(logger, 1, "Beginning decryption");
                decryptionInputHeaders = currentHeaders;
                decrypting = true;
                // A new decryptor is always built here, replacing any that ProcessPayload may have
                // created earlier.
                decryptor = new CmsDecryptor(logSink, this, recipientCert, recipientCertName, recipientCertFile);
                decryptor.SetAllowRandomKey(streamingDecrypt);
                decryptor.SetRequireOaep(requireIntegrityCheck);
                decryptor.SetLogger(logger);
                if (rolloverCert != null) {
                    decryptor.AddRecipient(rolloverCert);
                }
                string certText = recipientCert != null
                    ? "Issuer(" + recipientCert.XW() + ") SeriNum(" + recipientCert.Xn() + ") Subject(" + recipientCert.Rz() + ")"
                    : "Null";
                string rolloverText = rolloverCert != null
                    ? "Issuer(" + rolloverCert.XW() + ") SeriNum(" + rolloverCert.Xn() + ") Subject(" + rolloverCert.Rz() + ")"
                    : "Null";
                LogText(".input", "==Decryptor==\r\n   Cert         : " + certText
                    + "\r\n   RecipientCert: " + recipientCertName
                    + "\r\n   RecipCertFile: " + recipientCertFile
                    + "\r\n   RolloverCert : " + rolloverText);
                currentHeaders = "";
                InitDigest();
            } else if (requireEncryption) {
                throw new ArchiveException(773, "Encryption was expected, and an unencrypted message was received.");
            }
            LogText(".input", "\r\n\r\n==Input Content==\r\n");
            // A single 256 KiB buffer (262144 = 256 × 1024) is reused for every read, so each
            // stage must consume or copy its bytes before the next read overwrites them.
            byte[] buffer = new byte[262144];
            try {
                int read;
                while ((read = input.ReadBuffer(buffer)) > 0) {
                    LogBytes(".input", buffer, 0, read);
                    LogText(".debug", "\r\n===Read " + read + " bytes===\r\n");
                    LogBytes(".debug", buffer, 0, read);
                    // Ciphertext goes to the decryptor, and plain content goes straight into the
                    // pipeline. From this method DecryptBody always gets final = false, so header
                    // extraction here ends only on a terminator or the 4096-byte check.
                    if (decryptor != null) {
                        decryptor.ProcessInput(buffer, 0, read);
                    } else {
                        DecryptBody(buffer, 0, read, false);
                    }
                    cO(0);
                }
                // This block repeats the finishing steps in ProcessPayload line for line, so any
                // change to the order must be made in both places.
                if (decryptor != null) {
                    LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
                    decryptor.Finish();
                    LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
                    LogMessage(logger, 1, "Finished decrypting");
                    contentAlgorithm = decryptor.GetContentAlgorithm();
                    keyAlgorithm = decryptor.GetKeyAlgorithm();
                    authenticated = decryptor.IsRandomKeyUsed();
                    keyBitLength = decryptor.GetKeyBitLength();
                }
                if (!decompressAfterVerify && decompressor != null) {
                    decompressor.Finish();
                    LogMessage(logger, 1, "Finished decompressing");
                }
                if (verifier != null) {
                    verifier.FinishVerification();
                    LogMessage(logger, 1, "Finished verifying");
                    signatureAlgorithm = verifier.GetHashAlgorithmName();
                    signerCertList = verifier.GetMatchedCertificates();
                    computedDigest = verifier.GetMessageDigest();
                    certificateInfo = verifier.GetSmimeCapabilities();
                    signerInfo = verifier.GetSignatureAlgorithmName();
                    signingTime = verifier.GetSigningTime();
                    if (!StringHelper.yC(requiredAlgorithms)) {
                        CheckRequiredAlgorithms();
                    }
                }
                if (decompressAfterVerify && decompressor != null) {
                    decompressor.Finish();
                    LogMessage(logger, 1, "Finished decompressing");
                }
                if (!verifying) {
                    CompleteDigest();
                }
                this.fy();
                if (output != null) {
                    try {
                        output.FlushStream();
                    } catch (System.IO.IOException ex) {
                        throw new ArchiveException(304, "Error writing data (" + ArchiveException.r(ex, true) + ").");
                    }
                }
            } catch (System.IO.IOException ex) {
                if (StringHelper.yC(ex.Message)) {
                    throw new ArchiveException(ex, ex.ToString());
                }
                throw new ArchiveException(ex);
            }
        }
        /// <summary>
        /// First stage for plaintext: it strips the header block that follows decryption, may start
        /// a decompressor placed ahead of verification, and then routes the bytes.
        /// </summary>
        public void DecryptBody(byte[] buffer, int offset, int count, bool final) {
            if (decryptor != null) {
                LogBytes(".decrypt", buffer, offset, count);
            }
            // While the decrypted headers are incomplete, ExtractHeaders keeps the bytes and
            // returns an empty array, and the method returns. Once the headers are found, buffer
            // holds only the body bytes that came after them.
            if (decrypting && !decryptedHeadersFound) {
                buffer = ExtractHeaders(buffer, offset, count, final);
                offset = 0;
                count = buffer.Length;
                if (!decryptedHeadersFound) {
                    return;
                }
                if (!StringHelper.yC(currentHeaders)) {
                    LogMessage(logger, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
                }
            }
            // Decompression can start here only if neither a decompressor nor a verifier exists
            // yet. It starts when the headers are empty and allowEmptyHeaders is set, or when they
            // name both application/pkcs7-mime and compressed-data.
            if (decompressor == null && verifier == null) {
                if ((currentHeaders.Length == 0 && allowEmptyHeaders)
                        || (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) != -1
                            && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", System.StringComparison.Ordinal) != -1)) {
                    compressedHeaders = currentHeaders;
                    compressed = true;
                    // False marks the compressed layer as sitting outside any signature; the
                    // finish sequence then finishes this decompressor before the verifier, and the
                    // decompressed bytes go through DecompressBody.
                    decompressAfterVerify = false;
                    decompressor = new MimeDecodingSink(this, currentHeaders, decompressAfterVerify);
                    // Clearing the headers makes the decompressed content's own header block the
                    // next one extracted, and the digest restarts to cover the inner content only.
                    currentHeaders = "";
                    InitDigest();
                    LogMessage(logger, 1, "Beginning decompression");
                }
            }
            if (!decompressAfterVerify && decompressor != null) {
                decompressor.DecodeChunk(buffer, offset, count);
            } else {
                DecompressBody(buffer, offset, count, final);
            }
        }
        /// <summary>
        /// Second stage: strips the header block of decompressed content, may start signature
        /// verification, and sends the bytes to the verifier or on to VerifyBody.
        /// </summary>
        public void DecompressBody(byte[] buffer, int offset, int count, bool final) {
            if (!decompressAfterVerify && decompressor != null) {
                LogBytes(".decompress", buffer, offset, count);
            }
            // This extraction applies only to a compressed layer that lies outside the signature;
            // a compressed layer inside the signature is handled in WriteDecodedBody.
            if (compressed && !decompressAfterVerify && !decompressedHeadersFound) {
                buffer = ExtractHeaders(buffer, offset, count, final);
                offset = 0;
                count = buffer.Length;
                if (!decompressedHeadersFound) {
                    return;
                }
                if (!StringHelper.yC(currentHeaders)) {
                    LogMessage(logger, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
                }
            }
            // A verifier starts when verification was forced by SetVerificationStarted, or when
            // auto-detection finds "multipart/signed" or "signed-data" in the current headers.
            if (verifier == null) {
                if (verifying || (autoDetect
                        && (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", System.StringComparison.Ordinal) != -1
                            || currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-data", System.StringComparison.Ordinal) != -1))) {
                    LogMessage(logger, 1, "Beginning verification");
                    verifyHeaders = currentHeaders;
                    verifying = true;
                    // The verifier is given this object and the current headers before they are
                    // cleared. Its setters take fields whose names differ from theirs:
                    // allowLegacySignatures, checkCertChain, requireValidChain and checkRevocation
                    // feed the next four calls in that order.
                    verifier = new SignedMimeVerifier(logSink, this, signerCertificates, currentHeaders, ignoreInvalidCerts);
                    verifier.SetCanonicalizeLineEndings(allowLegacySignatures);
                    verifier.SetRejectNonPssSignatures(checkCertChain);
                    verifier.SetDetachedContentSource(detachedContent);
                    verifier.SetDiagnosticLog(logger);
                    verifier.SetTryAllSigners(requireValidChain);
                    verifier.SetSkipChainValidation(checkRevocation);
                    currentHeaders = "";
                } else if (requireSignature) {
                    throw new ArchiveException(773, "A signature was expected and not provided.");
                }
            }
            if (verifier != null) {
                verifier.ProcessBytes(buffer, offset, count);
            } else {
                VerifyBody(buffer, offset, count, final);
            }
        }
        /// <summary>
        /// Third stage: strips the header block inside the signed content, may start a decompressor
        /// placed inside the signature, and routes the bytes.
        /// </summary>
        public void VerifyBody(byte[] buffer, int offset, int count, bool final) {
            if (verifier != null) {
                LogBytes(".verify", buffer, offset, count);
            }
            // verifiedHeadersFound is set by AdvanceHeaderStage only after the decrypt and
            // outer-decompress flags are settled, because that method checks the layers in
            // pipeline order.
            if (verifying && !verifiedHeadersFound) {
                buffer = ExtractHeaders(buffer, offset, count, final);
                offset = 0;
                count = buffer.Length;
                if (!verifiedHeadersFound) {
                    return;
                }
                if (!StringHelper.yC(currentHeaders)) {
                    LogMessage(logger, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
                }
            }
            // Unlike DecryptBody, this check has no empty-headers case: decompression inside a
            // signature starts only when the headers name both application/pkcs7-mime and
            // compressed-data.
            if (decompressor == null && verifier != null) {
                if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) != -1
                        && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", System.StringComparison.Ordinal) != -1) {
                    compressedHeaders = currentHeaders;
                    compressed = true;
                    // True tells the finish sequence to finish this decompressor after the
                    // verifier, and sends its output to WriteDecodedBody rather than
                    // DecompressBody.
                    decompressAfterVerify = true;
                    decompressor = new MimeDecodingSink(this, currentHeaders, decompressAfterVerify);
                    currentHeaders = "";
                    InitDigest();
                    LogMessage(logger, 1, "Beginning decompression");
                }
            }
            if (decompressAfterVerify && decompressor != null) {
                decompressor.DecodeChunk(buffer, offset, count);
            } else {
                WriteDecodedBody(buffer, offset, count, final);
            }
        }
        /// <summary>
        /// Final stage: strips headers of compressed content inside a signature, updates the local
        /// digest, undoes any transfer encoding, lazily opens the MimePartStream and writes to
        /// output.
        /// </summary>
        public void WriteDecodedBody(byte[] buffer, int offset, int count, bool final) {
            if (decompressAfterVerify && decompressor != null) {
                LogBytes(".decompress", buffer, offset, count);
            }
            // When this extraction completes, AdvanceHeaderStage falls through to its last branch
            // and sets decompressedHeadersFound, because every earlier flag is already set or
            // unused.
            if (decompressAfterVerify && !decompressedHeadersFound) {
                buffer = ExtractHeaders(buffer, offset, count, final);
                offset = 0;
                count = buffer.Length;
                if (!decompressedHeadersFound) {
                    return;
                }
            }
            // For unsigned content with a hash algorithm chosen, the digest first takes the
            // current headers followed by an empty line, once only, then each body range after
            // StringHelper.yV. Signed content relies on the verifier's digest instead.
            if (!verifying && hashAlgorithm != 0) {
                if (!digestHeadersWritten) {
                    UpdateDigest(StringHelper.wr(currentHeaders + "\r\n\r\n"));
                    digestHeadersWritten = true;
                }
                buffer = StringHelper.yV(buffer, offset, count);
                offset = 0;
                count = buffer.Length;
                UpdateDigest(buffer, offset, count);
            }
            // The transfer encoding is checked only on the first chunk that reaches this point. It
            // needs the exact lower-cased text "content-transfer-encoding: base64" with one space,
            // allowTransferDecoding on, and no output part pending.
            if (checkBase64) {
                if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") && !pendingOutputStart && allowTransferDecoding) {
                    base64Decoder = new Base64Decoder();
                    LogMessage(logger, 2, "The encapsulated message is Base64 encoded");
                }
                checkBase64 = false;
            }
            // The decoder made on the first chunk is reused for every later chunk, and the result
            // replaces buffer, offset and count.
            if (base64Decoder != null) {
                buffer = base64Decoder.Decode(buffer, offset, count);
                offset = 0;
                count = buffer.Length;
            }
            // Same one-time check for quoted-printable. If the headers named both encodings, both
            // decoders would run, Base64 first.
            if (checkQuotedPrintable) {
                if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") && !pendingOutputStart && allowTransferDecoding) {
                    quotedPrintableDecoder = new QuotedPrintableDecoder();
                    LogMessage(logger, 2, "The encapsulated message is quoted-printable encoded");
                }
                checkQuotedPrintable = false;
            }
            if (quotedPrintableDecoder != null) {
                buffer = quotedPrintableDecoder.DecodeQuotedPrintable(buffer, offset, count);
                offset = 0;
                count = buffer.Length;
            }
            // The MimePartStream is built on the first chunk that reaches here, from the current
            // headers, the original input headers and the previous output, which it wraps.
            // Clearing the flag stops it from being built again.
            if (pendingOutputStart) {
                pendingOutputStart = false;
                // When a logger is set, a DigestTeeStream on the .dat channel is passed to the
                // part as well.
                StreamWrapper dataLog = logger != null ? new DigestTeeStream(null, logger, ".dat") : null;
                MimePartStream part = new MimePartStream(outputFileName, currentHeaders, overwriteOutput, dataLog, output, logSink, inputHeaders, outputBufferSize);
                part.SetFlushToDownstream(preserveTimestamps);
                output = part;
            }
            // output must be non-null by now, either from the constructor or from the part created
            // above; a write failure becomes ArchiveException 304.
            try {
                output.WriteRange(buffer, offset, count);
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(304, "Error writing data (" + ArchiveException.r(ex, true) + ").");
            }
        }
        /// <summary>
        /// Closes rather than flushes. Neither entry point calls it, so the caller decides when the
        /// output is finished.
        /// </summary>
        public void FlushOutput() {
            if (output != null) {
                try {
                    output.CloseStream();
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(304, "Error writing data (" + ArchiveException.r(ex, true) + ").");
                }
            }
        }
        public void SetCurrentHeaders(string headers) {
            currentHeaders = headers;
        }
        /// <summary>
        /// Maps hashAlgorithm to a digest: 1 sha1, 2 md5 (only while ByteConstants.AllowLegacyHash
        /// is false), 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Any other value leaves digest as
        /// it was, possibly null. Each matching call replaces the previous digest, so only the
        /// layer started last is hashed.
        /// </summary>
        private void InitDigest() {
            try {
                if (hashAlgorithm == 2 && !ByteConstants.AllowLegacyHash) {
                    digest = new Digest("md5");
                }
                if (hashAlgorithm == 1) {
                    digest = new Digest("sha1");
                }
                if (hashAlgorithm == 4) {
                    digest = new Digest("sha-256");
                }
                if (hashAlgorithm == 5) {
                    digest = new Digest("sha-384");
                }
                if (hashAlgorithm == 6) {
                    digest = new Digest("sha-512");
                }
                if (hashAlgorithm == 3) {
                    digest = new Digest("sha-224");
                }
                if (digest != null) {
                    digest.g();
                }
            } catch (System.Exception ex) {
                throw new ArchiveException(10220, "Unknown crypto error: " + ArchiveException.A(ex));
            }
        }
        /// <summary>
        /// Both overloads do nothing while digest is null, so hashing stays off unless InitDigest
        /// matched an algorithm.
        /// </summary>
        private void UpdateDigest(byte[] data) {
            if (digest != null) {
                digest.p(data);
            }
        }
        private void UpdateDigest(byte[] data, int offset, int count) {
            if (digest != null) {
                digest.U(data, offset, count);
            }
        }
        /// <summary>
        /// With no digest, computedDigest keeps its previous value, which is the empty array it
        /// starts with unless verification filled it.
        /// </summary>
        private void CompleteDigest() {
            if (digest != null) {
                computedDigest = digest.j();
            }
        }
        /// <summary>
        /// Bytes without the high bit set are converted with StringHelper.rG. Otherwise the text
        /// from StringHelper.rO is kept only when StringHelper.Ox, given the input and
        /// StringHelper.wC of that text, returns true; every other case falls back to rG.
        /// </summary>
        private string DecodeHeaderText(byte[] data) {
            bool ascii = true;
            for (int i = 0; i < data.Length; i++) {
                if ((data[i] & 128) != 0) {
                    ascii = false;
                    break;
                }
            }
            if (!ascii) {
                string text = StringHelper.rO(data);
                byte[] encoded = StringHelper.wC(text);
                if (StringHelper.Ox(data, encoded)) {
                    return text;
                }
            }
            return StringHelper.rG(data);
        }
        /// <summary>
        /// Collects bytes across calls in headerBuffer until the header terminator appears or
        /// extraction is abandoned. Until then it returns an empty array without setting any
        /// found-flag, which makes each stage method return early.
        /// </summary>
        private byte[] ExtractHeaders(byte[] data, int offset, int count, bool final) {
            if (headerBuffer == null) {
                headerBuffer = new ByteBuffer();
            }
            headerBuffer.AppendRange(data, offset, count);
            int headerEnd = headerBuffer.IndexOfBytes(ByteConstants.HeaderTerminator);
            byte[] result = new byte[0];
            // A terminator found at index 0 does not count here, so such input keeps buffering
            // until final or the 4096-byte check below ends extraction.
            if (headerEnd > 0) {
                // If the bytes before the terminator parse as headers, they become currentHeaders
                // and the body starts four bytes past the match; with headerEnd 40 that is
                // SliceFrom(44). Otherwise the whole buffer is returned as body and currentHeaders
                // is left unchanged.
                if (LooksLikeHeaders(headerBuffer.Slice(0, headerEnd), true)) {
                    currentHeaders = DecodeHeaderText(headerBuffer.Slice(0, headerEnd));
                    result = headerBuffer.SliceFrom(headerEnd + 4);
                } else {
                    result = headerBuffer.ToArray();
                }
                // Dropping the buffer and advancing the stage means later calls skip extraction
                // for this layer and pass bytes straight through.
                headerBuffer = null;
                AdvanceHeaderStage();
            } else if (final || (headerBuffer.Length() > 4096 && !LooksLikeHeaders(headerBuffer.ToArray(), false))) {
                result = headerBuffer.ToArray();
                headerBuffer = null;
                AdvanceHeaderStage();
            }
            return result;
        }
        /// <summary>
        /// Sets exactly one flag, checking the layers in pipeline order: decrypted, then compressed
        /// outside the signature, then signed. The last branch covers compressed content inside the
        /// signature, where the earlier flags are already set.
        /// </summary>
        private void AdvanceHeaderStage() {
            if (decrypting && !decryptedHeadersFound) {
                decryptedHeadersFound = true;
            } else if (compressed && !decompressAfterVerify && !decompressedHeadersFound) {
                decompressedHeadersFound = true;
            } else if (verifying && !verifiedHeadersFound) {
                verifiedHeadersFound = true;
            } else {
                decompressedHeadersFound = true;
            }
        }
        /// <summary>
        /// With complete false, the data is cut at the last HeaderDelimiter so a partly received
        /// line is ignored, and data with no delimiter is rejected. Unlike DecodeHeaderText, a
        /// failed non-ASCII round-trip rejects the data instead of falling back.
        /// </summary>
        public static bool LooksLikeHeaders(byte[] data, bool complete) {
            if (!complete) {
                int end = ByteBuffer.LastIndexOf(data, ByteConstants.HeaderDelimiter);
                if (end < 0) {
                    return false;
                }
                data = StringHelper.yV(data, 0, end);
            }
            bool ascii = true;
            for (int i = 0; i < data.Length; i++) {
                if ((data[i] & 128) != 0) {
                    ascii = false;
                    break;
                }
            }
            string text;
            if (!ascii) {
                string decoded = StringHelper.rO(data);
                byte[] encoded = StringHelper.wC(decoded);
                if (!StringHelper.Ox(data, encoded)) {
                    return false;
                }
                text = decoded;
            } else {
                text = StringHelper.rG(data);
            }
            ItemList fields = new ItemList();
            string[] error = new string[1];
            HeaderBlock.ParseHeaderLines(fields, text, error);
            // A parse error or zero fields rejects the data, so a blank block is never taken for
            // headers.
            if (error[0] != null || fields.Count == 0) {
                return false;
            }
            // Each field name, read from the parsed item through IsEnabled, may hold only
            // characters from '!' to '~' or above 255. For example, "Content-Type" passes, while
            // "X Header" (space) and names with characters 127 to 255 fail.
            for (int i = 0; i < fields.Count; i++) {
                string name = ((FtpCommand)fields[i]).IsEnabled();
                for (int j = 0; j < name.Length; j++) {
                    char ch = name[j];
                    if (ch == '\r' || ch == '\n' || ch == '\t' || ch == ' ') {
                        return false;
                    }
                    if (!(ch >= ' ' && (ch <= '~' || ch > 255) || (ch == '\r' || ch == '\n' || ch == '\t'))) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Writes at the given level with tag "INFO" only when log is non-null, log.bVZ() is at
        /// least level and log.bVS() returns true. Stage milestones use level 1, and decrypted or
        /// verified header dumps and transfer-encoding notices use level 2.
        /// </summary>
        private static void LogMessage(Logger log, int level, string message) {
            if (log != null && log.bVZ() >= level && log.bVS()) {
                log.hN(level, message, "INFO");
            }
        }
        /// <summary>
        /// Sends text to a named channel only when the logger exists and its bVS() returns true;
        /// the text is first converted with StringHelper.rZ. The channels used in this class are
        /// .input, .debug, .decrypt, .decompress and .verify.
        /// </summary>
        private void LogText(string channel, string text) {
            if (logger != null && logger.bVS()) {
                byte[] bytes = StringHelper.rZ(text);
                logger.VD(channel, bytes, 0, bytes.Length);
            }
        }
        private void LogBytes(string channel, byte[] data, int offset, int count) {
            if (logger != null && logger.bVS()) {
                logger.VD(channel, data, offset, count);
            }
        }
        /// <summary>
        /// Splits requiredAlgorithms on commas with StringHelper.OF and skips the check if that
        /// returns null. Each entry and signatureAlgorithm go through DigestHelper.C, and a true
        /// result from StringHelper.sj on the pair counts as a match. An entry whose conversion
        /// throws is skipped, and no match at all throws 10194 naming both values.
        /// </summary>
        private void CheckRequiredAlgorithms() {
            string[] algorithms = StringHelper.OF(requiredAlgorithms, ",");
            if (algorithms != null) {
                bool matched = false;
                for (int i = 0; i < algorithms.Length; i++) {
                    try {
                        if (StringHelper.sj(DigestHelper.C(algorithms[i]), DigestHelper.C(signatureAlgorithm))) {
                            matched = true;
                            break;
                        }
                    } catch (System.Exception) {
                    }
                }
                if (!matched) {
                    throw new ArchiveException(10194, "The required signature algorithms are: " + requiredAlgorithms + " , but the signature algorithms is: " + signatureAlgorithm);
                }
            }
        }
        /// <summary>
        /// Accepts tab, LF, CR, space and bytes 43 to 122, checking at most 5000 bytes. "Hello\r\n"
        /// passes, while '!' (33) or '{' (123) makes it fail, and a count of 0 returns true.
        /// </summary>
        public static bool IsTextSample(byte[] data, int offset, int count) {
            int limit = 5000;
            if (count < 5000) {
                limit = count;
            }
            for (int i = offset; i < limit; i++) {
                if (!((data[i] >= 43 || data[i] == 32 || data[i] == 13 || data[i] == 10 || data[i] == 9) && !(data[i] > 122))) {
                    return false;
                }
            }
            return true;
        }
        public static byte[] ColonBytes = new byte[]{58};
        private bool autoDetect = false;
        /// <summary>
        /// 0 means no local digest and an empty GetComputedDigest; InitDigest lists the other
        /// values.
        /// </summary>
        private int hashAlgorithm = 0;
        private bool compressed = false;
        /// <summary>
        /// Records where the compressed layer sits relative to the signature: false means outside,
        /// handled in DecryptBody and DecompressBody; true means inside, handled in VerifyBody and
        /// WriteDecodedBody.
        /// </summary>
        private bool decompressAfterVerify = false;
        private bool overwriteOutput = true;
        private bool decrypting = false;
        /// <summary>
        /// These three flags, plus compressed, are advanced only by AdvanceHeaderStage and decide
        /// which stage method still runs ExtractHeaders.
        /// </summary>
        private bool decompressedHeadersFound = false;
        private bool decryptedHeadersFound = false;
        private bool verifiedHeadersFound = false;
        /// <summary>
        /// Ensures the headers are added to the local digest once, ahead of the first body range.
        /// </summary>
        private bool digestHeadersWritten = false;
        private bool allowPartialRead = true;
        /// <summary>
        /// When set, the first write replaces output with a MimePartStream, and transfer decoding
        /// is not turned on for the message.
        /// </summary>
        private bool pendingOutputStart = false;
        private bool requireEncryption = false;
        private bool requireSignature = false;
        private bool verifying = false;
        /// <summary>
        /// Passed to the decryptor's SetAllowRandomKey when it is created.
        /// </summary>
        private bool streamingDecrypt = true;
        private bool authenticated = false;
        private bool allowEmptyHeaders = false;
        private bool requireValidChain = false;
        private bool checkRevocation = false;
        private byte[] computedDigest = new byte[0];
        private string inputHeaders = "";
        private string compressedHeaders = "";
        /// <summary>
        /// Header block of the layer being processed: the outer headers at first, emptied when a
        /// stage starts, and refilled by ExtractHeaders.
        /// </summary>
        private string currentHeaders = "";
        private string decryptionInputHeaders = "";
        private string contentAlgorithm = "";
        private string keyAlgorithm = "";
        private string outputFileName = "";
        private string recipientCertName = "";
        private string recipientCertFile = "";
        private string signatureAlgorithm = "";
        private string signerInfo = "";
        private string verifyHeaders = "";
        private string certificateInfo = "";
        private string signingTime = "";
        /// <summary>
        /// Exists only while a header block is being collected; ExtractHeaders sets it back to null
        /// once extraction ends.
        /// </summary>
        private ByteBuffer headerBuffer = null;
        private bool detectChunkedTransfer = false;
        private bool allowTransferDecoding = true;
        /// <summary>
        /// Becomes the MimePartStream wrapper after the first write when pendingOutputStart was
        /// set; the getters above read from it.
        /// </summary>
        private StreamWrapper output = null;
        private CertStoreSettings recipientCert = null;
        private ItemList signerCertificates = null;
        private CertStoreSettings rolloverCert = null;
        private ItemList signerCertList = null;
        private Digest digest = null;
        private CmsDecryptor decryptor = null;
        private MimeDecodingSink decompressor = null;
        private SignedMimeVerifier verifier = null;
        /// <summary>
        /// One-shot check flags: each is cleared after the first chunk reaches WriteDecodedBody, so
        /// the decoder decision is made once per message.
        /// </summary>
        private bool checkBase64 = true;
        private Base64Decoder base64Decoder = null;
        private bool checkQuotedPrintable = true;
        private QuotedPrintableDecoder quotedPrintableDecoder = null;
        private bool allowLegacySignatures = false;
        private bool requireIntegrityCheck = false;
        private bool checkCertChain = false;
        private Logger logger = null;
        private int outputBufferSize = 0;
        private int keyBitLength = 0;
        private LogSinkBase logSink = null;
        private StreamWrapper detachedContent = null;
        private bool ignoreInvalidCerts = false;
        private string requiredAlgorithms = "";
        private bool preserveTimestamps = false;
    }
}
