/*
 * Produces, on read, either a multipart body carrying the source content plus a detached signature
 * part, or the signature bytes alone. The source is a MicHashingStream whose GetDigest result is
 * signed only after all of its content has been read, so the signature part is built at the end.
 * FillBuffer runs the states in order: opening boundary, source chunks passed through, then the
 * signature part with the closing boundary. SetFinished(true) switches instead to a state that
 * drains the source and returns just the encoded signature. SignData and BuildSignerInfo build the
 * signed-data structure with one signer entry per certificate, and the static helpers map hash
 * numbers, parse certificates and compute digests.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProvider
{
    internal sealed class SignedMimeStream : StreamWrapper
    {
        /// <summary>
        /// True writes the signature as raw bytes under a binary transfer header; false writes the
        /// StringHelper.A form under a base64 header.
        /// </summary>
        private bool binaryEncoding;

        private bool includeSignedAttributes;

        private bool includeCertificates;

        /// <summary>
        /// Passed unchanged to the signing calls; separate from signatureOnly, which picks the
        /// output layout.
        /// </summary>
        private bool sigOnly;

        private MicHashingStream source = null;

        /// <summary>
        /// Mapped by GetDigestAlgorithm; any value outside 1 to 6, including this default 0, makes
        /// signing fail.
        /// </summary>
        private int hashAlgorithm = 0;

        private bool includeChain = true;

        private bool usePss = false;

        /// <summary>
        /// 0 identifies the signer by issuer and serial number, 1 by subject key identifier.
        /// </summary>
        private int signingCertType = 0;

        /// <summary>
        /// Written into the signed-data ContentInfo; change it through SetContentType before the
        /// signature is built.
        /// </summary>
        private string contentTypeOid = "1.2.840.113549.1.7.1";

        private bool signatureOnly = false;

        private int bufferLength = 0;

        private byte[] buffer = null;

        private int bufferPos = 0;

        /// <summary>
        /// Stored with its leading "--", ready to write as a delimiter line.
        /// </summary>
        private string boundary = "";

        /// <summary>
        /// 0 opening boundary, 1 source content, 3 signature part, 5 signature only, 4 end.
        /// </summary>
        private int state = 0;

        private ItemList signingCerts = new ItemList();

        private string clientInfo = "";

        private Logger logger = null;

        internal SignedMimeStream(MicHashingStream src_, string smimeBoundary_, bool binaryEncoding_, bool includeSignedAttributes_, bool includeCertificates_, bool includeChain_, int hashAlgorithm_, ItemList signingCerts_, bool sigOnly_, bool usePss_, int signingCertType_)
        {
            source = src_;
            boundary = "--" + smimeBoundary_;
            binaryEncoding = binaryEncoding_;
            includeSignedAttributes = includeSignedAttributes_;
            includeCertificates = includeCertificates_;
            includeChain = includeChain_;
            hashAlgorithm = hashAlgorithm_;
            signingCerts = signingCerts_;
            this.sigOnly = sigOnly_;
            this.usePss = usePss_;
            signingCertType = signingCertType_;
        }

        /// <summary>
        /// Resets the state, so call it before reading starts: true goes to the signature-only
        /// state, false to the opening boundary.
        /// </summary>
        public void SetFinished(bool signatureOnly_)
        {
            signatureOnly = signatureOnly_;
            if (signatureOnly)
                state = 5;
            else
                state = 0;
        }

        public void SetContentType(string oid)
        {
            contentTypeOid = oid;
        }

        /// <summary>
        /// A comma-separated list that BuildSignerInfo turns into an extra signed attribute; see
        /// there for its format.
        /// </summary>
        public void SetDescription(string clientString)
        {
            clientInfo = clientString;
        }

        public override int ReadNextByte()
        {
            if (this.bufferPos >= bufferLength)
            {
                this.FillBuffer();
                // State 1 moves straight to the signature part when the source is exhausted, so a
                // zero-length fill here means the end state has been reached.
                if (bufferLength == 0)
                    return -1;
            }
            return buffer[this.bufferPos++];
        }

        public override int ReadBuffer(byte[] b)
        {
            int result = this.ReadInto(b, 0, b.Length);
            return result;
        }

        public override int ReadInto(byte[] b, int off, int len)
        {
            int totalCopied = 0;
            while (totalCopied < len)
            {
                if (this.bufferPos >= bufferLength)
                    this.FillBuffer();
                if (bufferLength <= 0)
                {
                    break;
                }
                int copied = System.Math.Min(len - totalCopied, bufferLength - bufferPos);
                IoUtil.CopyRange(buffer, this.bufferPos, b, off + totalCopied, copied);
                totalCopied += copied;
                this.bufferPos += copied;
            }
            int result = totalCopied;
            return result;
        }

        public override int RemainingLength()
        {
            // Unread buffered bytes plus the source remainder; the signature part is not counted
            // until it has been built.
            int databytes = (bufferLength - bufferPos) + source.RemainingLength();
            int databytes2 = databytes > 0 ? databytes : 0;
            return databytes2;
        }

        public override void CloseStream()
        {
            source.CloseStream();
        }

        private void FillBuffer()
        {
            this.bufferPos = 0;
            this.bufferLength = 0;

            switch (state)
            {
                case 0:
                    buffer = StringHelper.rZ(boundary + "\r\n");
                    bufferLength = buffer.Length;
                    state = 1;
                    break;
                case 1:
                    // Source chunks pass through unchanged; reading them through the
                    // MicHashingStream is what feeds the digest.
                    buffer = new byte[65536];
                    bufferLength = source.ReadBuffer(buffer);
                    // An exhausted source goes to the signature part within the same call, so the
                    // reader never receives an empty chunk.
                    if (bufferLength <= 0)
                    {
                        state = 3;
                        goto case 3;
                    }
                    break;
                case 3:
                    ByteBuffer jnd_strbuilder = new ByteBuffer();
                    jnd_strbuilder.Append(ByteConstants.p);
                    jnd_strbuilder.AppendText(boundary);
                    jnd_strbuilder.Append(ByteConstants.p);
                    jnd_strbuilder.AppendText("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
                    jnd_strbuilder.AppendText("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
                    if (binaryEncoding)
                        jnd_strbuilder.AppendText("Content-Transfer-Encoding: binary\r\n\r\n");
                    else
                        jnd_strbuilder.AppendText("Content-Transfer-Encoding: base64\r\n\r\n");
                    // With hashAlgorithm 0 no digest is fetched and Sign receives null;
                    // GetDigestAlgorithm(0) then throws the unrecognized-hash error.
                    byte[] sm2Buf = null;
                    if (hashAlgorithm != 0)
                    {
                        sm2Buf = source.GetDigest();
                    }
                    byte[] sigBuf = Sign(sm2Buf);
                    jnd_strbuilder.Append(binaryEncoding ? sigBuf : StringHelper.A(sigBuf, 0, sigBuf.Length, true));
                    // The signature is followed by ByteConstants.S, then the closing boundary with
                    // its trailing "--".
                    jnd_strbuilder.Append(ByteConstants.S);
                    jnd_strbuilder.AppendText(boundary + "--");
                    jnd_strbuilder.Append(ByteConstants.p);
                    buffer = jnd_strbuilder.ToArray();
                    bufferLength = buffer.Length;
                    // State 4 has no case, so every later fill yields zero bytes and reads report
                    // end of stream.
                    state = 4;
                    Log(logger, 1, "Signing complete", "INFO");
                    break;

                case 5:
                    byte[] srcBuf = new byte[65536];
                    int readLen;
                    // Reads and discards the whole source so the digest covers all of it; the
                    // buffer then holds only the signature, either binary or in StringHelper.A
                    // form.
                    do
                    {
                        readLen = this.source.ReadBuffer(srcBuf);
                    } while (readLen > 0);

                    byte[] rawSigBuf = source.GetDigest();
                    byte[] formattedSigBuf = Sign(rawSigBuf);

                    buffer = binaryEncoding ? formattedSigBuf : StringHelper.A(formattedSigBuf, 0, formattedSigBuf.Length, true);
                    bufferLength = buffer.Length;
                    state = 4;
                    Log(logger, 1, "Signing complete", "INFO");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses this stream's current settings, so SetContentType and SetDescription take effect
        /// only if called before the signing state is reached.
        /// </summary>
        public byte[] Sign(byte[] messageDigest)
        {
            byte[] result = SignData(messageDigest, signingCerts, hashAlgorithm, includeSignedAttributes, includeCertificates, includeChain, sigOnly, usePss, signingCertType, contentTypeOid, logger, clientInfo);
            return result;
        }

        /// <summary>
        /// Builds one signed-data structure: a single digest algorithm, the content type with its
        /// content set by U(false), one SignerInfo per entry of certListObj and, when requested,
        /// the certificates and chains. The result is wrapped in an outer ContentInfo and encoded
        /// with r(). An empty list gives zero signers. ArchiveExceptions pass through unchanged;
        /// any other failure, such as an entry that is not CertStoreSettings or a non-numeric
        /// client value, becomes error 10220.
        /// </summary>
        public static byte[] SignData(byte[] detached, ItemList certListObj, int hashAlgorithm, bool includeSignedAttributes, bool includeCertificates, bool includeChain, bool sigOnly, bool usePss, int signingCertType, string contentTypeOid, Logger cmdLog, string client_str)
        {
            byte[] result;
            try
            {
                DigestAlgorithmIdentifier2 hashAlg = GetDigestAlgorithm(hashAlgorithm);
                SignedData smd = new SignedData();
                smd.Version.I = 1;
                smd.DigestAlgorithms.E(hashAlg);
                Log(cmdLog, 1, "Using signature hash algorithm: " + hashAlg.S.fsl + " (" + DigestHelper.r(hashAlg.S.fsl) + ")", "SIGN");
                smd.ContentInfo.ContentTypeField.fsl = contentTypeOid;
                smd.ContentInfo.ContentField.k = new CertificateSet();
                smd.ContentInfo.ContentField.U(false);
                smd.Certificates.U(includeCertificates);
                ExtendedCertificatesAndCertificates sid_list = new ExtendedCertificatesAndCertificates();
                int ci = 0;
                while (ci < certListObj.Count)
                {
                    CertStoreSettings si_cert = (CertStoreSettings)certListObj[ci];
                    Log(cmdLog, 1, "Signing with certificate \"" + CertificateChainValidator2.NormalizeDn(si_cert.XW()) + "\"", "SIGN");
                    SignerInfo2 curcert = GetCertificateIdentifier(si_cert);
                    SignerInfo si = BuildSignerInfo(detached, hashAlg, includeSignedAttributes, curcert, si_cert, sigOnly, usePss, signingCertType, client_str);
                    smd.SignerInfos.E(si);
                    if (includeCertificates)
                        AddChainCertificates(sid_list, si_cert, curcert, includeChain);
                    ci++;
                }
                // The set gathered in the loop replaces Certificates only when certificates are
                // included.
                if (includeCertificates)
                    smd.Certificates = sid_list;

                SignedMimeVerifier.LogCertificates(cmdLog, "SIGN", smd);

                SignedMimeVerifier.LogSignerInfos(cmdLog, "SIGN", smd);

                ContentInfoDecoder cs = new ContentInfoDecoder();
                cs.ContentTypeField.fsl = "1.2.840.113549.1.7.2";
                cs.ContentField.k = smd;
                result = cs.r();
            }
            catch (Exception errSig)
            {
                if (errSig is ArchiveException)
                    throw;
                else
                    throw new ArchiveException(errSig, 10220, "Unable to prepare signature: " + ArchiveException.A(errSig));
            }

            return result;
        }

        /// <summary>
        /// detached arrives as the content digest. With signed attributes it is stored in one
        /// attribute and then replaced by the digest of the encoded attribute set, which is what
        /// gets signed; without them the content digest is signed directly. XT() on the key picks
        /// the signing path, and signingCertType picks how the signer is identified.
        /// </summary>
        public static SignerInfo BuildSignerInfo(byte[] detached, DigestAlgorithmIdentifier2 useHashAlg, bool includeSignedAttributes, SignerInfo2 useCert, CertStoreSettings useKey, bool sigOnly, bool sigAlgOidRsaPssPkcs1v15, int signingCertType, string csv)
        {
            SignerInfo result = new SignerInfo();
            if (includeSignedAttributes)
            {
                result.SignedAttributes.U(true);
                Attribute3 contentType = new Attribute3();
                contentType.V.fsl = "1.2.840.113549.1.9.3";
                BerNull contentTypeVal = new BerNull();
                contentTypeVal.fsl = "1.2.840.113549.1.7.1";
                contentType.t.E(contentTypeVal);
                result.SignedAttributes.E(contentType);
                Attribute3 signingTime = new Attribute3();
                signingTime.V.fsl = "1.2.840.113549.1.9.5";
                IntegerField signingTimeVal = new IntegerField();
                signingTimeVal.v();
                signingTime.t.E(signingTimeVal);
                result.SignedAttributes.E(signingTime);
                Attribute3 digest = new Attribute3();
                digest.V.fsl = "1.2.840.113549.1.9.4";
                BerPrimitive digestVal = new BerPrimitive();
                digestVal.fsj = detached;
                digest.t.E(digestVal);
                result.SignedAttributes.E(digest);
                // csv is a comma list of items "identifier" or "identifier-number";
                // "1.2.3-128,1.2.4" gives an entry 1.2.3 carrying integer 128 and an entry 1.2.4
                // whose parameter is set by U(false). int.Parse throws on a non-numeric number.
                if (!StringHelper.yC(csv))
                {
                    string[] prop_splits = StringHelper.OF(csv, ",");
                    Attribute3 clientInfo = new Attribute3();
                    clientInfo.V.fsl = "1.2.840.113549.1.9.15";
                    AttributeValueList cliProps = new AttributeValueList();
                    for (int prop_index = 0; prop_index < prop_splits.Length; prop_index++)
                    {
                        string[] prop_comps = StringHelper.OF(prop_splits[prop_index], "-");
                        AlgorithmIdentifier cliKeyVal = new AlgorithmIdentifier();
                        cliKeyVal.S.fsl = prop_comps[0];
                        if (prop_comps.Length > 1 && !StringHelper.yC(prop_comps[1]))
                        {
                            CSV cliStrVal = new CSV();
                            cliStrVal.I = int.Parse(prop_comps[1]);
                            cliKeyVal.I = cliStrVal;
                        }
                        else
                        {
                            cliKeyVal.I.U(false);
                        }
                        cliProps.E(cliKeyVal);
                    }
                    clientInfo.t.E(cliProps);
                    result.SignedAttributes.E(clientInfo);
                }
                byte[] buf = result.SignedAttributes.r();
                // 49 is 0x31, the SET tag; it replaces the first byte of the encoding, so the
                // digest is taken over the attributes tagged as a SET.
                buf[0] = 49;
                // From here on the key signs the attribute digest, not the content digest.
                detached = ComputeDigest(buf, useHashAlg.S.fsl);
            }
            int saltLength = -1;
            object keyData = null;
            // XT() 1 keys are read with d, falling back to A(useKey, true) on any exception; XT()
            // 3 keys use x, with rw as the fallback. Other values leave keyData null.
            if (useKey.XT() == 1)
            {
                try
                {
                    keyData = CertificateChainValidator2.d(useKey);
                }
                catch (Exception)
                {
                    keyData = CertificateChainValidator2.A(useKey, true);
                }
            }
            else if (useKey.XT() == 3)
            {
                try
                {
                    keyData = CertificateChainValidator2.x(useKey);
                }
                catch (Exception)
                {
                    keyData = CertificateChainValidator2.rw(useKey, true);
                }
            }
            byte[] result2;
            try
            {
                string hashAlgName = DigestHelper.r(useHashAlg.S.fsl);
                if (useKey.XT() != 3)
                {
                    // An RSA key with a private exponent D is signed in software by ArrayUtil.I;
                    // without D it needs ByteConstants.W() and a non-zero WW() handle, otherwise
                    // error 10198.
                    if (((System.Security.Cryptography.RSAParameters)keyData).D != null && ((System.Security.Cryptography.RSAParameters)keyData).D.Length > 0)
                    {
                        result2 = ArrayUtil.I(keyData, detached, hashAlgName, sigAlgOidRsaPssPkcs1v15, hashAlgName, saltLength, false, sigOnly);
                    }
                    else
                    {
                        if (ByteConstants.W() && useKey.WW() != IntPtr.Zero)
                        {
                            IntPtr keyHandle = useKey.WW();
                            CryptoFacade rsaSigner = new CryptoFacade();
                            rsaSigner.ImportRsaHandle(keyHandle);
                            result2 = rsaSigner.RsaSignWithParams(detached, hashAlgName, sigAlgOidRsaPssPkcs1v15, hashAlgName, saltLength);
                        }
                        else
                        {
                            throw new ArchiveException(10198, "Unable to sign data (No private keys)");
                        }
                    }
                }
                else if (((EccKeyBlob)keyData).F())
                {
                    result2 = ArrayUtil.I(keyData, detached, hashAlgName, sigAlgOidRsaPssPkcs1v15, hashAlgName, saltLength, true, sigOnly);
                }
                else
                {
                    if (ByteConstants.W() && useKey.WW() != IntPtr.Zero)
                    {
                        IntPtr keyHandle = useKey.WW();
                        CryptoFacade eccSigner = new CryptoFacade();
                        eccSigner.ImportEdDsaHandle(keyHandle);
                        result2 = eccSigner.EdDsaSignWithContext(detached, 1);
                    }
                    else
                    {
                        throw new ArchiveException(10198, "Unable to sign data (No private keys)");
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException x)
            {
                throw new ArchiveException(x, 10220, "Unable to sign data");
            }
            // Type 0 gives version 1 with issuer and serial copied from the parsed certificate;
            // type 1 gives version 3 with the key's subject key identifier, or error 10198 if it
            // has none. Other values set neither.
            if (signingCertType == 0)
            {
                result.Version.I = 1;
                result.IssuerAndSerialNumber.s = useCert.SignerInfoSequence.c;
                result.IssuerAndSerialNumber.s.U = useCert.SignerInfoSequence.c.U;
                result.IssuerAndSerialNumber.a = useCert.SignerInfoSequence.hit;
                result.IssuerAndSerialNumber.a.m = useCert.SignerInfoSequence.hit.fsj;
            }
            else if (signingCertType == 1)
            {
                byte[] subjectKeyId = useKey.Ro();
                if (subjectKeyId == null || subjectKeyId.Length == 0)
                {
                    throw new ArchiveException(10198, "Certificate not contain SubjectKeyIdentifier extension");
                }
                result.Version.I = 3;
                result.SubjectKeyIdentifier.fsj = subjectKeyId;
            }
            result.DigestAlgorithm = useHashAlg;
            // XT() 3 keys get their OID whatever the PSS flag says; for RSA the flag chooses
            // between a parameterized algorithm, built from the hash OID twice and saltLength, and
            // the plain OID.
            if (useKey.XT() == 3)
            {
                result.SignatureAlgorithm.S.fsl = "1.2.840.10045.2.1";
            }
            else if (sigAlgOidRsaPssPkcs1v15)
            {
                result.SignatureAlgorithm.S.fsl = "1.2.840.113549.1.1.10";
                CipherParameters pssParams = new CipherParameters(useHashAlg.S.fsl, useHashAlg.S.fsl, saltLength);
                result.SignatureAlgorithm.I = pssParams;
            }
            else
            {
                result.SignatureAlgorithm.S.fsl = "1.2.840.113549.1.1.1";
            }
            result.Signature.fsj = result2;
            return result;
        }

        /// <summary>
        /// Maps the hash number to a digest OID; ComputeDigest maps the same OIDs back to names, so
        /// 1 is sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384 and 6 sha-512. Any other number,
        /// including 0, throws 10194.
        /// </summary>
        public static DigestAlgorithmIdentifier2 GetDigestAlgorithm(int algorithm)
        {
            DigestAlgorithmIdentifier2 hashAlg = new DigestAlgorithmIdentifier2();
            if (algorithm == 1)
                hashAlg.S.fsl = "1.3.14.3.2.26";
            else if (algorithm == 2)
                hashAlg.S.fsl = "1.2.840.113549.2.5";
            else if (algorithm == 4)
                hashAlg.S.fsl = "2.16.840.1.101.3.4.2.1";
            else if (algorithm == 5)
                hashAlg.S.fsl = "2.16.840.1.101.3.4.2.2";
            else if (algorithm == 6)
                hashAlg.S.fsl = "2.16.840.1.101.3.4.2.3";
            else if (algorithm == 3)
                hashAlg.S.fsl = "2.16.840.1.101.3.4.2.4";
            else
                throw new ArchiveException(10194, "Unrecognized hash algorithm.");
            return hashAlg;
        }

        /// <summary>
        /// Parses the encoded certificate from RW() with F; any failure becomes error 10280 naming
        /// the XW() and Xn() values.
        /// </summary>
        public static SignerInfo2 GetCertificateIdentifier(CertStoreSettings cert)
        {
            SignerInfo2 encoded = new SignerInfo2();
            try
            {
                encoded.RawEncoding = cert.RW();
                encoded.F(encoded.RawEncoding);
            }
            catch (Exception)
            {
                throw new ArchiveException(10280, "Unable to parse certificate.(Issuer=" + cert.XW() + ", SerialNum=" + cert.Xn() + ")");
            }
            return encoded;
        }

        /// <summary>
        /// Always adds the signer's own certificate. When mcs is true and n() returns an array, its
        /// entries from index 1 on are parsed and added as well, so entry 0 is skipped.
        /// </summary>
        public static void AddChainCertificates(ExtendedCertificatesAndCertificates sid_list, CertStoreSettings si_cert, SignerInfo2 curcert, bool mcs)
        {
            int id_index = 0;
            ExtendedCertificateOrCertificate identifier = new ExtendedCertificateOrCertificate();
            identifier.Certificate = curcert;
            sid_list.E(identifier);
            CertStoreSettings[] additional_certs = mcs ? si_cert.n() : null;
            if (additional_certs != null)
            {
                for (id_index = 1; id_index < additional_certs.Length; id_index++)
                {
                    identifier = new ExtendedCertificateOrCertificate();
                    SignerInfo2 tempcert = GetCertificateIdentifier(additional_certs[id_index]);
                    identifier.Certificate = tempcert;
                    sid_list.E(identifier);
                }
            }
        }

        /// <summary>
        /// Maps the digest OID to the name Digest.U expects; an unknown OID throws 10220 before any
        /// hashing, and a CryptographicException from hashing is wrapped in ArchiveException.
        /// </summary>
        private static byte[] ComputeDigest(byte[] data, string hashOid)
        {
            string algName = "";
            byte[] result;
            if (hashOid.Equals("1.2.840.113549.2.5"))
            {
                algName = "md5";
            }
            else if (hashOid.Equals("1.3.14.3.2.26"))
            {
                algName = "sha1";
            }
            else if (hashOid.Equals("2.16.840.1.101.3.4.2.1"))
            {
                algName = "sha-256";
            }
            else if (hashOid.Equals("2.16.840.1.101.3.4.2.2"))
            {
                algName = "sha-384";
            }
            else if (hashOid.Equals("2.16.840.1.101.3.4.2.3"))
            {
                algName = "sha-512";
            }
            else if (hashOid.Equals("2.16.840.1.101.3.4.2.4"))
            {
                algName = "sha-224";
            }
            else
            {
                throw new ArchiveException(10220, "Unable to compute message digest.");
            }

            try
            {
                result = Digest.U(algName, data);

            }
            catch (System.Security.Cryptography.CryptographicException x)
            {
                throw new ArchiveException(x);
            }

            return result;
        }

        private static void Log(Logger cmdLog, int level, string message, string category)
        {
            // Writes only when a logger is set, its bVZ() is at least level and bVS() is true.
            if (cmdLog != null && cmdLog.bVZ() >= level && cmdLog.bVS())
                cmdLog.hN(level, message, category);
        }
    }
}
