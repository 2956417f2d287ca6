/*
 * Signs and verifies XML signatures around a single SignatureProcessor2 model that holds the
 * references, canonicalization, signature method, id, signature XML and key info. Signing ensures
 * at least one reference, optionally reads the document from a stream, computes reference digests,
 * builds the Signature element and inserts it under the configured parent path. Verifying locates
 * every signature with its scope, then for each one parses it, raises SignatureInfo so a handler
 * or subclass can adjust references or the signer certificate, checks the reference digests and
 * finally checks the signature value with RSA, DSA, ECDSA or HMAC. Progress, log, error and
 * signature events go to the owner only when it is a ProgressListener.
 */
using System;
using System.Linq;

namespace QueryRewriting
{
    internal class SignatureProcessor : QueryRewriting.XmlTransformTask
    {
        /// <summary>
        /// Any As4Exception thrown by Reset is swallowed, so construction succeeds and leaves the
        /// fields in their initial state.
        /// </summary>
        public SignatureProcessor(object owner, object settings) : base(owner, settings)
        {
            bool notListener = !(owner is QueryRewriting.ProgressListener);
            if (!notListener)
            {
                listener = (QueryRewriting.ProgressListener)owner;
            }
            try
            {
                Reset();
            }
            catch (QueryRewriting.As4Exception)
            {
            }
            isBusy = false;
        }
        /// <summary>
        /// Returns the model's live reference list, not a copy of it. Changes made here, such as
        /// the XPath rewrites done in a SignatureInfo handler, affect the next digest check.
        /// </summary>
        public QueryRewriting.AssertionList GetInputFile()
        {
            QueryRewriting.AssertionList references = signature.referenceList;
            return references;
        }
        /// <summary>
        /// Returns the certificate used to check signature values; after a verification this may be
        /// the key parsed from the signature.
        /// </summary>
        public QueryRewriting.CertificateFingerprint GetOutputFile()
        {
            QueryRewriting.CertificateFingerprint cert = signerCert;
            return cert;
        }
        public void SetSignerCert(QueryRewriting.CertificateFingerprint cert)
        {
            signerCert = cert;
        }
        /// <summary>
        /// Returns the certificate that Sign writes into KeyInfo and hands to the appender, as
        /// opposed to signerCert, which is used for verification.
        /// </summary>
        public QueryRewriting.CertificateFingerprint GetInputXml()
        {
            QueryRewriting.CertificateFingerprint cert = certificate;
            return cert;
        }
        public void SetKeyInfo(QueryRewriting.CertificateFingerprint cert)
        {
            certificate = cert;
        }
        public byte[] GetOutputXml()
        {
            byte[] key = hmacKey.ToArray();
            return key;
        }
        /// <summary>
        /// Each known option name is a get or a set: a get returns text, and a set returns an empty
        /// string. SignerCertCount and SignerCertEncoded are read-only, so a set request for them
        /// falls through to the WSTrustXMLSig test and then to the base class.
        /// </summary>
        protected internal override string GetOption(QueryRewriting.ConfigReader2 option)
        {
            int index;
            bool skip = !option.IsName("SignatureID");
            if (!skip)
            {
                skip = !option.IsGet();
                if (!skip)
                {
                    return ProcessInputs();
                }
                SetSignatureId(option.GetValue());
            }
            else
            {
                skip = !option.IsName("SignatureXML");
                if (!skip)
                {
                    skip = !option.IsGet();
                    if (!skip)
                    {
                        return GetSignatureXml();
                    }
                    SetSignatureXml(option.GetValue());
                }
                else
                {
                    skip = !option.IsName("KeyInfoXML");
                    if (!skip)
                    {
                        skip = !option.IsGet();
                        if (!skip)
                        {
                            return signature.signatureVerifier.KeyInfoXml.GetText();
                        }
                        signature.signatureVerifier.KeyInfoXml.SetText(option.GetValue());
                    }
                    else
                    {
                        skip = !option.IsName("KeyName");
                        if (!skip)
                        {
                            skip = !option.IsGet();
                            if (!skip)
                            {
                                return signature.signatureVerifier.KeyName.GetText();
                            }
                            signature.signatureVerifier.KeyName.SetText(option.GetValue());
                        }
                        else
                        {
                            skip = !option.IsName("SignatureRelationship");
                            if (!skip)
                            {
                                skip = !option.IsGet();
                                if (!skip)
                                {
                                    return string.Concat(signatureRelationship);
                                }
                                signatureRelationship = option.GetIntValue();
                            }
                            else
                            {
                                skip = !option.IsName("SignerCertCount") || !option.IsGet();
                                if (!skip)
                                {
                                    return string.Concat(signature.signatureVerifier.SignerCerts.Count());
                                }
                                skip = !option.IsName("SignerCertEncoded") || !option.IsGet();
                                if (!skip)
                                {
                                    // An index outside 0 to Count-1 returns an empty string
                                    // instead of throwing; for example, with 2 signer
                                    // certificates, index 2 or -1 yields "".
                                    index = option.GetIndex();
                                    skip = index >= 0 && index < signature.signatureVerifier.SignerCerts.Count();
                                    if (!skip)
                                    {
                                        return "";
                                    }
                                    return signature.signatureVerifier.SignerCerts.Get(index);
                                }
                                skip = !option.IsName("WSTrustXMLSig");
                                if (!skip)
                                {
                                    skip = !option.IsGet();
                                    if (!skip)
                                    {
                                        return string.Concat(signature.hasEnvelope);
                                    }
                                    signature.hasEnvelope = option.GetBoolValue();
                                }
                                else
                                {
                                    return base.GetOption(option);
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        public override void OnError(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.OnError(code, message);
            }
        }
        /// <summary>
        /// Virtual hook raised once per signature during Verify, after parsing and before any
        /// digest or value check, so an override can still change references or the signer
        /// certificate.
        /// </summary>
        public virtual void RaiseSignatureInfo(string signatureId, bool hasKey)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.OnSignatureInfo(signatureId, hasKey);
            }
        }
        public override void LogMessage(string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.OnLog(message);
            }
        }
        public override void ReportProgress(long position, int start, int end, bool[] cancel)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.OnProgress(position, start, end, cancel);
            }
        }
        /// <summary>
        /// Converts the stored canonicalization text back to its numeric code through
        /// ParseCanonicalization; SetCanonicalizationMethod is the reverse path.
        /// </summary>
        public int GetContentSource()
        {
            int method = ParseCanonicalization(signature.canonicalizationMethod.GetText());
            return method;
        }
        public string IsOverwrite()
        {
            string method = signature.signatureMethod.GetText();
            return method;
        }
        public string ProcessInputs()
        {
            string id = signature.signatureId.GetText();
            return id;
        }
        public string GetSignatureXml()
        {
            string xml = signature.signatureXml.GetText();
            return xml;
        }
        public string CloseOutputFile()
        {
            string path = signatureParent.GetText();
            return path;
        }
        /// <summary>
        /// The number is formatted into canonicalizationText first, and that text becomes the
        /// model's canonicalization method.
        /// </summary>
        public void SetCanonicalizationMethod(int method)
        {
            FormatCanonicalization(method, canonicalizationText);
            signature.canonicalizationMethod.SetText(canonicalizationText.GetText());
        }
        public void SetMatchers(string method)
        {
            signature.signatureMethod.SetText(method);
        }
        public void SetSignatureId(string id)
        {
            signature.signatureId.SetText(id);
        }
        public void SetSignatureXml(string xml)
        {
            signature.signatureXml.SetText(xml);
        }
        public void SetOutputBuffer(string path)
        {
            signatureParent.SetText(path);
        }
        public void SetHmacKey(byte[] key)
        {
            hmacKey.SetBytes(key);
        }
        /// <summary>
        /// Missing helper objects are created, and existing ones are kept and emptied. The located
        /// signatures, their scopes and the HMAC key are always cleared. The model's parser state
        /// is reset and it gets the current logger. The parent path goes back to "/", the document
        /// root. The relationship becomes 0 and the state 1.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            state = 1;
            signatureRelationship = 0;
            bool exists = !(signature == null);
            if (!exists)
            {
                signature = new QueryRewriting.SignatureProcessor2();
            }
            exists = !(signatureList == null);
            if (!exists)
            {
                signatureList = new QueryRewriting.StringList();
            }
            exists = !(signatureScopes == null);
            if (!exists)
            {
                signatureScopes = new QueryRewriting.StringList();
            }
            exists = !(hmacKey == null);
            if (!exists)
            {
                hmacKey = new QueryRewriting.ByteBuffer();
            }
            exists = !(signatureParent == null);
            if (!exists)
            {
                signatureParent = new QueryRewriting.TextBuffer();
            }
            signatureList.Clear();
            signatureScopes.Clear();
            hmacKey.Clear();
            SetMatchMode(2);
            signature.ResetParser();
            signature.SetLogger(GetLogger());
            signatureParent.SetText("/");
        }
        /// <summary>
        /// Runs the signing steps in a fixed order: digests must exist before the SignedInfo that
        /// contains them is built, and the Signature element must be built before it can be
        /// appended. The finally block runs even on failure, so state, the temporary reference and
        /// the content source are always restored.
        /// </summary>
        public void Sign()
        {
            state = 2;
            LogStatus("Starting to sign XML.");
            bool addedReference = false;
            try
            {
                // When the caller gave no references, one default reference is added for this call
                // and removed in finally, so the reference list is empty again afterwards.
                addedReference = signature.referenceList.Count == 0;
                if (addedReference)
                {
                    QueryRewriting.SignatureReference reference = new QueryRewriting.SignatureReference();
                    signature.referenceList.Add(reference);
                }
                // Document text from InputStream or the progress event replaces the content source
                // before digests are computed.
                if (InputStream != null || ReadFromProgressEvent)
                {
                    QueryRewriting.TextBuffer input = new QueryRewriting.TextBuffer();
                    ReadInputInto(input);
                    SetContentSource(input.GetText());
                }
                ReportRange(0, 100, 0, 0);
                ComputeReferenceDigests();
                BuildSignature();
                AppendSignature();
                ReportRange(0, 100, 100, 0);
            }
            finally
            {
                LogStatus("Finished signing XML.");
                state = 0;
                if (addedReference)
                {
                    signature.referenceList.Clear();
                }
                // Both the success and the failure path refresh the stored canonicalization text
                // from the base setting and empty the content source, so document text is not kept
                // between calls.
                SetCanonicalizationMethod(base.GetContentSource());
                SetContentSource("");
            }
        }
        /// <summary>
        /// The progress bar is split into parts: locating signatures uses 5 to 45, and checking
        /// them uses 50 to 95, shared evenly among the signatures found. Any failing check throws
        /// and ends the loop, so later signatures are not checked.
        /// </summary>
        public void Verify()
        {
            state = 1;
            LogStatus("Starting to verify signature(s).");
            base.GetInputXml();
            try
            {
                bool hasInput = InputStream != null || ReadFromProgressEvent;
                if (hasInput)
                {
                    QueryRewriting.TextBuffer input = new QueryRewriting.TextBuffer();
                    ReadInputInto(input);
                    SetContentSource(input.GetText());
                }
                ReportRange(0, 100, 0, 0);
                LocateSignatures();
                ReportRange(50, 95, 0, 0);
                // Scopes are passed only when they differ between signatures; with zero or one
                // signature, or identical scopes, every call gets null, which VerifySignature
                // stores as an empty digest scope.
                bool useScopes = !AllEqual(signatureScopes);
                for (int index = 0; index < signatureList.Count(); index++)
                {
                    // LocateSignatures throws when nothing is found, so Count is at least 1 here
                    // and the division is safe. With 3 signatures the slots are 50 to 65, 65 to 80
                    // and 80 to 95, because 45*1/3 is 15 in integer math.
                    int start = 50 + 45 * index / signatureList.Count();
                    int end = 50 + 45 * (index + 1) / signatureList.Count();
                    LogStatus(FormatNumber("Verifying signature {0}:", index));
                    SetProgressStart(start);
                    SetProgressEnd(end);
                    VerifySignature(signatureList.Get(index), useScopes ? signatureScopes.Get(index) : null);
                }
                ReportRange(50, 95, 100, 0);
                ReportRange(0, 100, 100, 0);
            }
            finally
            {
                LogStatus("Finished verify signature(s).");
                state = 0;
                SetCanonicalizationMethod(base.GetContentSource());
                SetContentSource("");
            }
        }
        /// <summary>
        /// Fills signatureList and signatureScopes in parallel, so entry i of the scopes belongs to
        /// signature i, and throws 606 when no signature is found.
        /// </summary>
        private void LocateSignatures()
        {
            QueryRewriting.SignatureElementFinder finder = new QueryRewriting.SignatureElementFinder();
            SetProgressLow(5);
            SetProgressHigh(45);
            finder.SetLogger(GetLogger());
            finder.CopySettingsFrom(this);
            finder.FindSignatures(signatureList, signatureScopes);
            bool found = !(signatureList.Count() == 0);
            if (!found)
            {
                throw new QueryRewriting.As4Exception(606, "Cannot find a valid signature in the XML document.");
            }
        }
        /// <summary>
        /// Resets the model fields and matchers, loads one signature's XML and scope, and parses
        /// it. If the signature carries its own key (HasCertificate), that parsed key replaces
        /// signerCert; otherwise the caller's certificate, or an empty one created here, is used.
        /// </summary>
        private void VerifySignature(string signatureXml, string scope)
        {
            int low = GetProgressLow();
            int high = GetProgressHigh();
            bool hasSigner = !(signerCert == null);
            if (!hasSigner)
            {
                signerCert = new QueryRewriting.CertificateFingerprint();
            }
            QueryRewriting.CertificateFingerprint parsedCert = new QueryRewriting.CertificateFingerprint();
            signature.ResetFields(true);
            base.SetMatchers("");
            signature.signatureXml.SetText(signatureXml);
            signature.digestBuffer.SetText(scope == null ? "" : scope);
            ReportStep(10, 0);
            signature.ParseSignature(this, parsedCert);
            LogDebug("After parsing Signature. progress");
            ReportStep(30, 0);
            LogDebug("After parsing Signature. progress end");
            bool hasKey = signature.signatureVerifier.HasCertificate;
            if (hasKey)
            {
                signerCert = parsedCert;
            }
            LogDebug("Firing SignatureInfo event.");
            // Raised after parsing so handlers see the signature id and the parsed references, and
            // before digests are checked so their changes count.
            RaiseSignatureInfo(ProcessInputs(), signature.signatureVerifier.HasCertificate);
            LogDebug("SignatureInfo event has returned. The current references are:");
            signature.LogReferences();
            // Digest checking takes the 35% to 65% part of this signature's slot. For a slot of 50
            // to 65: 50+15*35/100 = 55 and 50+15*65/100 = 59 in integer math. The bounds are
            // restored before the value check.
            SetProgressLow(low + (high - low) * 35 / 100);
            SetProgressHigh(low + (high - low) * 65 / 100);
            VerifyReferenceDigests();
            SetProgressLow(low);
            SetProgressHigh(high);
            VerifySignatureValue();
        }
        private void VerifyReferenceDigests()
        {
            LogStatus("Verifying digest value for all references.");
            QueryRewriting.DigestVerifier verifier = new QueryRewriting.DigestVerifier();
            verifier.SetLogger(GetLogger());
            verifier.CopySettingsFrom(this);
            verifier.VerifyDigests(signature, base.GetInputFile(), base.GetOutputFile());
            LogStatus("Finished verifying digest value for all references.");
        }
        /// <summary>
        /// Canonicalizes the SignedInfo element with the signature's method and inclusive prefixes,
        /// because that canonical text is what the signature value covers. The method name then
        /// picks a verifier family: kind 0 is RSA, 1 DSA, 2 HMAC and 3 ECDSA. A name that matches
        /// none of them throws 602 before any key is checked.
        /// </summary>
        private void VerifySignatureValue()
        {
            LogStatus("Starting to verify signature value.");
            QueryRewriting.RsaKeyDecryptor rsa = new QueryRewriting.RsaKeyDecryptor(null, new object());
            QueryRewriting.DsaVerifier dsa = new QueryRewriting.DsaVerifier(null, new object());
            QueryRewriting.EcdsaVerifier ecdsa = new QueryRewriting.EcdsaVerifier(null, new object());
            QueryRewriting.EncodingWriter hmac = new QueryRewriting.EncodingWriter(null, new object());
            QueryRewriting.TextBuffer signedInfo = new QueryRewriting.TextBuffer();
            QueryRewriting.CanonicalWriter writer = new QueryRewriting.CanonicalWriter();
            int kind = -1;
            ReportStep(70, 0);
            writer.SetLogger(GetLogger());
            writer.Configure(signature.canonicalizationMethod.GetText(), "SignedInfo", base.GetInputFile(), base.GetOutputFile(), signature.inclusivePrefixList.GetText());
            writer.Write(signature.signatureXml.GetText(), true);
            signedInfo.SetText(writer.GetResult());
            string method = signature.signatureMethod.GetText();
            bool skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-SHA256");
            if (!skip)
            {
                rsa.SetHashAlgorithm(2);
                kind = 0;
            }
            else
            {
                skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-SHA1");
                if (!skip)
                {
                    rsa.SetHashAlgorithm(0);
                    kind = 0;
                }
                else
                {
                    skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-SHA224");
                    if (!skip)
                    {
                        rsa.SetHashAlgorithm(1);
                        kind = 0;
                    }
                    else
                    {
                        skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-SHA384");
                        if (!skip)
                        {
                            rsa.SetHashAlgorithm(3);
                            kind = 0;
                        }
                        else
                        {
                            skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-SHA512");
                            if (!skip)
                            {
                                rsa.SetHashAlgorithm(4);
                                kind = 0;
                            }
                            else
                            {
                                skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "RSA-MD5");
                                if (!skip)
                                {
                                    rsa.SetHashAlgorithm(7);
                                    kind = 0;
                                }
                                else
                                {
                                    skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "DSA-SHA1");
                                    if (!skip)
                                    {
                                        dsa.SetHashAlgorithm(0);
                                        kind = 1;
                                    }
                                    else
                                    {
                                        skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "HMAC-SHA1");
                                        if (!skip)
                                        {
                                            kind = 2;
                                        }
                                        else
                                        {
                                            skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "ECDSA-SHA1");
                                            if (!skip)
                                            {
                                                ecdsa.SetHashAlgorithm(0);
                                                kind = 3;
                                            }
                                            else
                                            {
                                                skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "ECDSA-SHA224");
                                                if (!skip)
                                                {
                                                    ecdsa.SetHashAlgorithm(1);
                                                    kind = 3;
                                                }
                                                else
                                                {
                                                    skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "ECDSA-SHA256");
                                                    if (!skip)
                                                    {
                                                        ecdsa.SetHashAlgorithm(2);
                                                        kind = 3;
                                                    }
                                                    else
                                                    {
                                                        skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "ECDSA-SHA384");
                                                        if (!skip)
                                                        {
                                                            ecdsa.SetHashAlgorithm(3);
                                                            kind = 3;
                                                        }
                                                        else
                                                        {
                                                            skip = !QueryRewriting.ProcessorBase.NamesEqual(method, "ECDSA-SHA512");
                                                            if (!skip)
                                                            {
                                                                ecdsa.SetHashAlgorithm(4);
                                                                kind = 3;
                                                            }
                                                            else
                                                            {
                                                                throw new QueryRewriting.As4Exception(602, FormatText("Signature algorithm '{0}' is not supported.", method));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The canonical SignedInfo text becomes the signed data. The stored signature value is
            // Base64 decoded for the public-key verifiers; the HMAC path compares text instead.
            byte[] signedData = QueryRewriting.StringHelper.ToBytes(signedInfo.GetText());
            byte[] signatureBytes = QueryRewriting.StringHelper.FromBase64(signature.signatureValue.GetText());
            // RSA and DSA need a certificate or key value to be set. Otherwise the signature is
            // rejected with 611 before verification is tried.
            skip = kind != 0 && kind != 1;
            if (!skip)
            {
                skip = IsCertificateSet(signerCert);
                if (!skip)
                {
                    throw new QueryRewriting.As4Exception(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
                }
            }
            // HMAC takes a shared key, not a certificate, so a set signer certificate is rejected,
            // and an empty HMAC key is rejected as well, both with 604.
            skip = !(kind == 2);
            if (!skip)
            {
                skip = !IsCertificateSet(signerCert);
                if (!skip)
                {
                    throw new QueryRewriting.As4Exception(604, "Failed to verify signature: SignerCert is set but the signature method is HMAC-SHA1.");
                }
                skip = !(hmacKey.Length() == 0);
                if (!skip)
                {
                    throw new QueryRewriting.As4Exception(604, "Failed to verify signature: HMACKey must be set to verify an HMAC-SHA1 signature.");
                }
            }
            skip = !(kind == 0);
            if (!skip)
            {
                rsa.SetCertificate(signerCert);
                rsa.SetSignature(signatureBytes);
                rsa.SetData(signedData);
                skip = rsa.Verify();
                if (!skip)
                {
                    throw new QueryRewriting.As4Exception(604, "Failed to verify signature using SignerCert.");
                }
            }
            else
            {
                skip = !(kind == 1);
                if (!skip)
                {
                    dsa.SetCertificate(signerCert);
                    dsa.SetSignature(signatureBytes);
                    dsa.SetData(signedData);
                    skip = dsa.Verify();
                    if (!skip)
                    {
                        throw new QueryRewriting.As4Exception(604, "Failed to verify signature using SignerCert.");
                    }
                }
                else
                {
                    skip = !(kind == 3);
                    if (!skip)
                    {
                        ecdsa.SetCertificate(signerCert);
                        ecdsa.SetSignature(signatureBytes);
                        ecdsa.SetData(signedData);
                        skip = ecdsa.Verify();
                        if (!skip)
                        {
                            throw new QueryRewriting.As4Exception(604, "Failed to verify signature using SignerCert.");
                        }
                    }
                    else
                    {
                        // The HMAC is computed over the same canonical SignedInfo bytes, Base64
                        // encoded, and compared as text with the signature value; any mismatch
                        // throws 604.
                        QueryRewriting.TextBuffer computed = new QueryRewriting.TextBuffer();
                        hmac.SetUseKey(false);
                        hmac.SetAlgorithm(11);
                        hmac.SetInput(signedData);
                        skip = hmacKey.Length() <= 0;
                        if (!skip)
                        {
                            hmac.SetKey(hmacKey.ToArray());
                        }
                        hmac.Compute();
                        computed.SetText(QueryRewriting.StringHelper.ToText(QueryRewriting.StringHelper.ToBase64(hmac.GetOutput(), false)));
                        skip = computed.EqualsText(signature.signatureValue.GetText());
                        if (!skip)
                        {
                            throw new QueryRewriting.As4Exception(604, "Failed to verify signature.");
                        }
                    }
                }
            }
            LogStatus("Finished verifying signature value.");
            ReportStep(90, 0);
        }
        /// <summary>
        /// Sign computes reference digests in the 5 to 45 progress range, using the same reference
        /// list and certificate accessors that verification uses.
        /// </summary>
        private void ComputeReferenceDigests()
        {
            QueryRewriting.DigestVerifier digester = new QueryRewriting.DigestVerifier();
            SetProgressLow(5);
            SetProgressHigh(45);
            digester.SetLogger(GetLogger());
            digester.CopySettingsFrom(this);
            digester.ComputeDigests(signature, base.GetInputFile(), base.GetOutputFile());
        }
        /// <summary>
        /// KeyInfo is filled before the signature XML is built, so the built element can include
        /// the signing key.
        /// </summary>
        private void BuildSignature()
        {
            ReportRange(50, 70, 0, 0);
            SetSignerKeyInfo();
            signature.BuildSignatureXml();
            ReportRange(50, 70, 100, 0);
        }
        /// <summary>
        /// The exported KeyInfo has its CRLF line breaks removed. It is then stored as X509Data
        /// when it contains an X509Data element and as KeyValue otherwise. Without a signing
        /// certificate nothing is set, which is the case for HMAC signing.
        /// </summary>
        private void SetSignerKeyInfo()
        {
            bool noCert = certificate == null;
            if (!noCert)
            {
                QueryRewriting.TextBuffer keyInfo = new QueryRewriting.TextBuffer();
                keyInfo.Assign(certificate.ExportKeyInfo(false));
                keyInfo.Replace("\r\n", "");
                noCert = !keyInfo.Contains("<X509Data>");
                if (!noCert)
                {
                    signature.signatureVerifier.X509Data.SetText(keyInfo.GetText());
                }
                else
                {
                    signature.signatureVerifier.KeyValue.SetText(keyInfo.GetText());
                }
            }
        }
        /// <summary>
        /// Inserts the finished signature under the parent path, placed according to
        /// signatureRelationship, in the 75 to 95 progress range, together with the signing
        /// certificate and the HMAC key.
        /// </summary>
        private void AppendSignature()
        {
            QueryRewriting.SignatureAppender appender = new QueryRewriting.SignatureAppender();
            SetProgressLow(75);
            SetProgressHigh(95);
            SetIsComplete(true);
            appender.SetLogger(GetLogger());
            appender.CopySettingsFrom(this);
            appender.Append(this, signatureParent.GetText(), signatureRelationship, base.GetInputFile(), base.GetOutputFile(), signature, certificate, hmacKey);
        }
        /// <summary>
        /// Returns true for an empty or single-entry list. Otherwise it compares each entry with
        /// the first and stops at the first one that CompareStrings does not report as equal.
        /// </summary>
        private bool AllEqual(QueryRewriting.StringList values)
        {
            string first;
            int index;
            bool several = values.Count() > 1;
            if (!several)
            {
                return true;
            }
            first = values.Get(0);
            for (index = 1; index < values.Count(); index++)
            {
                several = CompareStrings(first, values.Get(index)) == 0;
                if (!several)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Set to 1 by Reset and Verify, to 2 by Sign, and back to 0 when either operation ends.
        /// </summary>
        private int state;
        private int signatureRelationship;
        private QueryRewriting.SignatureProcessor2 signature = new QueryRewriting.SignatureProcessor2();
        /// <summary>
        /// The certificate for checking signature values; VerifySignature creates an empty one when
        /// it is null and replaces it with any key found in the signature.
        /// </summary>
        private QueryRewriting.CertificateFingerprint signerCert = null;
        /// <summary>
        /// Signature XML strings found by LocateSignatures, kept in step with signatureScopes by
        /// index.
        /// </summary>
        private QueryRewriting.StringList signatureList = new QueryRewriting.StringList();
        private QueryRewriting.StringList signatureScopes = new QueryRewriting.StringList();
        private QueryRewriting.CertificateFingerprint certificate = null;
        private QueryRewriting.ByteBuffer hmacKey = new QueryRewriting.ByteBuffer();
        /// <summary>
        /// The path under which Sign inserts the signature; Reset sets it to "/".
        /// </summary>
        private QueryRewriting.TextBuffer signatureParent = new QueryRewriting.TextBuffer();
        private QueryRewriting.AssertionList extraItems = new QueryRewriting.AssertionList();
        private bool isBusy;
        private QueryRewriting.ProgressListener listener = null;
    }
}
