/*
 * Produces a multipart/signed S/MIME body as a readable stream. It emits an opening boundary and
 * passes the source content through unchanged. Once the source is exhausted, it appends a
 * signature part holding a CMS signed-data structure over the data the source collected, then the
 * closing boundary. An integer state drives FillBuffer, which refills one buffer that ReadByte and
 * ReadRange drain; a buffer length of 0 marks the end of the stream. In pass-through mode the
 * source is drained and only the encoded signature is returned. The static methods build the
 * signed data: for each certificate they parse the signer, build a signer info (optionally over
 * signed attributes), sign with an RSA or EC key, and can embed the certificate chain.
 */
namespace ConnectionProperties
{
    using System;
    using System.Security.Cryptography;

    internal sealed class SignedContentStream : BodyStream
    {
        /// <summary>
        /// Supplies the content, and through GetData the bytes to sign once it has been read to its
        /// end.
        /// </summary>
        private CompressedStream source = null;
        /// <summary>
        /// Hash selector for GetDigestOid. Going by ComputeDigest's names: 1 is sha1, 2 md5, 3
        /// sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Any other value makes signing fail.
        /// </summary>
        private int digestAlgorithm = 0;
        private bool
            binaryEncoding,
            includeChain = true;
        private bool usePss = false;
        private int identifierType = 0;
        private string contentType = "1.2.840.113549.1.7.1";
        private bool useSignedAttributes,
            passThrough = false;
        private bool includeCertificates;
        private int bufferLength = 0;
        // bytes to return that are ready.
        private byte[] buffer = null;
        // count of bytes returned to caller.
        private int position = 0;
        /// <summary>
        /// Forwarded unchanged to BlobHelper.Sign when signing with an in-memory private key.
        /// </summary>
        private bool signOption;
        // multipart boundary marker.
        private string boundary = "";
        // state
        private int state = 0;
        // signing certificates
        private ObjectList certificates = new ObjectList();
        /// <summary>
        /// Comma-separated algorithm list, each entry optionally followed by '-' and an integer
        /// parameter. Empty means no capabilities attribute is added.
        /// </summary>
        private string capabilities = "";
        private ILogger logger = null;
        // constructor just sets up state.
        internal SignedContentStream(CompressedStream source, string boundary, bool binaryEncoding, bool useSignedAttributes, 
            bool includeCertificates, bool includeChain, int digestAlgorithm, ObjectList certificates, 
            bool signOption, bool usePss, int identifierType)
        {
            // input stream containing mime body to be signed.
            this.source = source;
            // multi-part mime separator, must not appear in the data.
            this.boundary = "--" + boundary;
            // binary signature rather than base64
            this.binaryEncoding = binaryEncoding;
            this.useSignedAttributes = useSignedAttributes;
            // include the certificates in the signed data.
            this.includeCertificates = includeCertificates;
            // include the rest of the certificate chain.
            this.includeChain = includeChain;
            this.digestAlgorithm = digestAlgorithm;
            this.certificates = certificates;
            this.signOption = signOption;
            // sign with RSA-PSS.
            this.usePss = usePss;
            // 0 = issuer and serial number, 1 = subject key identifier.
            this.identifierType = identifierType;
        }
        // when set, only the signature is produced once the source is consumed.
        public void SetPassThrough(bool c)
        {
            // Resets the state machine, so it has to be called before reading starts. True jumps
            // to state 5 (signature only); false goes back to the opening boundary.
            passThrough = c;
            bool test = !passThrough;
            if (!test)
            {
                state = 5;
            }
            else
            {
                state = 0;
            }
        }
        public void SetContentType(string bf)
        {
            contentType = bf;
        }
        // added to signed attributes as S/MIME capabilities.
        public void SetCapabilities(string bd)
        {
            capabilities = bd;
        }
        public override int ReadByte()
        {
            int result;
            bool test = this.position < bufferLength;
            if (!test)
            {
                // buffer empty - refill.
                FillBuffer();
                // A buffer length of 0 after refilling means end of stream. Every state that
                // produces data sets a nonzero length, and state 4 leaves it at 0.
                test = !(bufferLength == 0);
                if (!test)
                {
                    return -1;
                }
            }
            byte[] array = buffer;
            int value; // increment after.
            this.position = (value = this.position) + 1;
            result = array[value];
            return result;
        }
        public override int Read(byte[] b)
        {
            int result = this.ReadRange(b, 0, b.Length);
            return result;
        }
        // read array of bytes.
        public override int ReadRange(byte[] b, int offset, int length)
        {
            int read = 0;
            // Loops across refills, so one call can span the boundary, the content and the
            // signature part. It stops short only at end of stream and returns the count copied,
            // which is then 0.
            while (read < length)
            {
                bool test = this.position < bufferLength;
                if (!test)
                {
                    FillBuffer();
                }
                test = bufferLength > 0;
                if (!test)
                {
                    break;
                }
                // send max as may be left.
                int toRead = System.Math.Min(length - read, bufferLength - this.position);
                // copy in data.
                IoUtil.CopyArray(buffer, this.position, b, offset + read, toRead);
                read += toRead;
                this.position += toRead;
            }
            int result = read;
            return result;
        }
        public override int AvailableBytes()
        {
            // read ahead limit
            int left = (bufferLength - this.position) + source.AvailableBytes();
            int result = (left > 0)?left:0 ;
            return result;
        }
        public override void Close()
        {
            source.Close();
        }
        // generate buffer.
        private void FillBuffer()
        {
            // States: 0 emits the opening boundary, 1 copies source content in 64 KiB reads, 3
            // builds the signature part, 4 is finished, and 5 returns a bare signature. State 1
            // moves to 3 when a read returns 0 or less, and falls through to the signature code in
            // the same call, so the caller never sees an empty refill before the signature.
            this.position = (bufferLength = 0); // empty buffer
            switch (state)
            {
                case 0: // boundary ahead of the content
                    this.buffer = StringUtil.GetBytes(this.boundary + "\r\n");
                    bufferLength = this.buffer.Length;
                    this.state = 1;
                    return;
                case 1: // pass the content through
                    this.buffer = new byte[65536];
                    bufferLength = source.Read(this.buffer);
                    if (bufferLength > 0)
                    {
                        return;
                    }
                    this.state = 3;
                    break;
                case 3: // signature part
                    break;
                case 5: // signature only
                    byte[] chunk = new byte[65536];
                    int read;
                    // The source is read to its end first, so GetData holds the full content
                    // before it is signed.
                    do
                    {
                        read = source.Read(chunk);
                    }
                    while (read > 0);
                    byte[] content = source.GetData();
                    byte[] raw = Sign(content);
                    // Pass-through returns only the encoded signature, with no MIME headers or
                    // boundaries, as raw DER or as base64.
                    this.buffer = (binaryEncoding) ? raw : StringUtil.ToBase64(raw, 0, raw.Length, true);
                    bufferLength = this.buffer.Length;
                    state = 4;
                    Log(logger, 1, "Signing complete", "INFO");
                    return;
                default:
                    return;
            }

            // Layout: CRLF, boundary, CRLF, part headers ending in a blank line, the signature,
            // two CRLFs, then the boundary with a trailing "--" that closes the multipart body.
            ByteBuffer part = new ByteBuffer();
            part.Append(ConfigurableBase.CrLfBytes);
            part.AppendText(this.boundary);
            part.Append(ConfigurableBase.CrLfBytes);
            part.AppendText("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
            part.AppendText("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
            bool test = !(binaryEncoding);
            if (!test)
            {
                part.AppendText("Content-Transfer-Encoding: binary\r\n\r\n");
            }
            else
            {
                part.AppendText("Content-Transfer-Encoding: base64\r\n\r\n");
            }
            byte[] data = null;
            test = digestAlgorithm == 0;
            if (!test)
            {
                data = source.GetData();
            }
            byte[] signature = Sign(data);
            part.Append((binaryEncoding) ? signature : StringUtil.ToBase64(signature, 0, signature.Length, true));
            part.Append(ConfigurableBase.DoubleCrLfBytes);
            part.AppendText(this.boundary + "--");
            part.Append(ConfigurableBase.CrLfBytes);
            this.buffer = part.ToArray();
            bufferLength = this.buffer.Length;
            // don't get multiple bodies.
            state = 4;
            Log(logger, 1, "Signing complete", "INFO");
        }
        public byte[] Sign(byte[] b)
        {
            // Applies this stream's configured certificates, digest and options to
            // CreateSignedMessage.
            byte[] result = CreateSignedMessage(b, certificates, digestAlgorithm, 
                this.useSignedAttributes, includeCertificates, includeChain, signOption, this.usePss, identifierType,
                contentType, logger, capabilities);
            return result;
        }
        // Builds the encoded signed data object over the given data.
        public static byte[] CreateSignedMessage(byte[] data, ObjectList certificates, int digestAlgorithm, 
            bool useSignedAttributes, bool includeCertificates, bool includeChain, bool signOption, 
            bool usePss, int identifierType, string contentType, ILogger logger, string capabilities)
        {
            // Each certificate in the list becomes its own signer info over the same data and
            // digest. An empty list yields signed data with no signers.
            try
            {
                // get digest OID from the algorithm number
                DigestAlgorithmContent digest = GetDigestOid(digestAlgorithm);
                SignedDataStructure signedData = new SignedDataStructure();
                signedData.Version.Value = 1;
                // set the digest algorithm identifiers into the message.
                signedData.DigestAlgorithms.Add(digest);
                Log(logger, 1, "Using signature hash algorithm: " + digest.Algorithm.Value + " (" + 
                    AlgorithmNames.GetName(digest.Algorithm.Value) + ")", "SIGN");
                signedData.EncapsulatedContent.ContentType.Value = contentType;
                signedData.EncapsulatedContent.Content.Inner = new AttributeSet();
                // no embedded content.
                signedData.EncapsulatedContent.Content.SetPresent(false);
                // Certificates are gathered and attached only when includeCertificates is set.
                signedData.Certificates.SetPresent(includeCertificates);
                // new container for certificates.
                CertificateList certificateList = new CertificateList();

                // for each cert as signer
                for (int i = 0; i < certificates.Count; i++)
                {
                    // get cert out of vector
                    Certificate certificate = (Certificate)certificates[i];
                    Log(logger, 1, "Signing with certificate \"" + 
                        CertificateChainValidator2.FormatDisplayName(certificate.GetIssuer()) + "\"", "SIGN");

                    // construct the issuer and serial from the cert
                    CmsSigner signer = ParseSigner(certificate);

                    // the signer object constructed from cert and key.
                    SignerInfo signerInfo = BuildSignerInfo(data, digest, useSignedAttributes, signer, certificate, signOption, usePss, identifierType, capabilities);
                    signedData.SignerInfos.Add(signerInfo);
                    if (includeCertificates)
                    {
                        AddCertificates(certificateList, certificate, signer, includeChain);
                    }
                }
                if (includeCertificates)
                {
                    signedData.Certificates = certificateList;
                }
                CmsSignatureVerifier.LogCertificates(logger, "SIGN", signedData);
                CmsSignatureVerifier.LogSignerInfos(logger, "SIGN", signedData);
                // capsule it for the wire as byte array.
                Pkcs7ContentInfo contentInfo = new Pkcs7ContentInfo();
                // Wraps the structure in a content info whose type is PKCS #7 signed data.
                contentInfo.ContentType.Value = "1.2.840.113549.1.7.2";
                contentInfo.Content.Inner = signedData;
                byte[] result = contentInfo.Encode();
                return result;
            }
            catch (System.Exception e)
            {
                // PgpExceptions, such as a missing private key, pass through unchanged. Anything
                // else, for example a non-numeric capability parameter, is wrapped with code
                // 10220.
                if (e is PgpException)
                {
                    throw;
                }
                else
                {
                    throw new PgpException(e, 10220, "Unable to prepare signature: " + PgpException.GetMessage(e));
                }
            }
        }
        // maps the number representing the algorithm to the OID.
        public static DigestAlgorithmContent GetDigestOid(int algorithm)
        {
            DigestAlgorithmContent digest = new DigestAlgorithmContent();
            // The numbers are not in OID order. Per ComputeDigest, 3 maps to the sha-224 OID, and
            // 4 to 6 map to sha-256, sha-384 and sha-512.
            if (algorithm == 1)
            {
                digest.Algorithm.Value = "1.3.14.3.2.26";
            }
            else if (algorithm == 2)
            {
                digest.Algorithm.Value = "1.2.840.113549.2.5";
            }
            else if (algorithm == 4)
            {
                digest.Algorithm.Value = "2.16.840.1.101.3.4.2.1";
            }
            else if (algorithm == 5)
            {
                digest.Algorithm.Value = "2.16.840.1.101.3.4.2.2";
            }
            else if (algorithm == 6)
            {
                digest.Algorithm.Value = "2.16.840.1.101.3.4.2.3";
            }
            else if (algorithm == 3)
            {
                digest.Algorithm.Value = "2.16.840.1.101.3.4.2.4";
            }
            else
            {
                throw new PgpException(10194, "Unrecognized hash algorithm.");
            }
            DigestAlgorithmContent result = digest;
            return result;
        }
        public static CmsSigner ParseSigner(Certificate certificate)
        {
            CmsSigner signer = new CmsSigner();
            try
            {
                // The certificate's encoding is decoded into the CmsSigner so its issuer and
                // serial number are available for the signer identifier. Any failure becomes code
                // 10280, naming the issuer and serial.
                signer.Encoded = certificate.GetEncoded();
                signer.Decode(signer.Encoded);
            }
            catch (System.Exception)
            {
                throw new PgpException(10280,
                            "Unable to parse certificate.(Issuer=" + certificate.GetIssuer() +
                            ", SerialNum=" + certificate.GetSerialNumber() + ")");
            }
            CmsSigner result = signer;
            return result;
        }
        // load data for embedded signer certificates.
        public static void AddCertificates(CertificateList list, Certificate certificate, CmsSigner signer, bool includeChain)
        {
            // add the signer
            CertNode node = new CertNode();
            node.Certificate = signer;
            // add to the cert vector
            list.Add(node);
            // The chain walk starts at index 1, so the first chain entry is skipped; the signer
            // itself was just added. There is no duplicate check, so signers that share a chain
            // each add its certificates.
            Certificate[] chain = (includeChain)?certificate.GetChain():null;
            if (chain != null)
            {
                for (int p = 1; p < chain.Length; p++)
                {
                    CertNode chainNode = new CertNode();
                    CmsSigner chainSigner = ParseSigner(chain[p]);
                    chainNode.Certificate = chainSigner;
                    // move to the cert vector
                    list.Add(chainNode);
                }
            }
        }
        // hash data
        private static byte[] ComputeDigest(byte[] data, string oid)
        {
            string name = "";
            byte[] result;
            // Maps the digest OID back to a name for DigestEngine. An unlisted OID fails with
            // 10220 before any hashing.
            if (oid.Equals("1.2.840.113549.2.5"))
            {
                name = "md5";
            }
            else if (oid.Equals("1.3.14.3.2.26"))
            {
                name = "sha1";
            }
            else if (oid.Equals("2.16.840.1.101.3.4.2.1"))
            {
                name = "sha-256";
            }
            else if (oid.Equals("2.16.840.1.101.3.4.2.2"))
            {
                name = "sha-384";
            }
            else if (oid.Equals("2.16.840.1.101.3.4.2.3"))
            {
                name = "sha-512";
            }
            else if (oid.Equals("2.16.840.1.101.3.4.2.4"))
            {
                name = "sha-224";
            }
            else
            {
                throw new PgpException(10220, "Unable to compute message digest.");
            }
            try
            {
                result = DigestEngine.Compute(name, data);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new PgpException(e);
            }
            return result;
        }
        private static void Log(ILogger b, int level, string message, string category)
        {
            // Logs only when a logger exists, is enabled, and has a level at least as high as the
            // message level.
            bool test = (b == null || (b.GetLevel()) < level || !(b.IsEnabled()));
            if (!test)
            {
                b.Log(level, message, category);
            }
        }
        // Builds the signer info for one certificate, signing the data or the signed attributes.
        public static SignerInfo BuildSignerInfo(byte[] data, DigestAlgorithmContent digest, bool useSignedAttributes, CmsSigner signer, Certificate certificate, 
            bool signOption, bool usePss, int identifierType, string capabilities)
        {
            // the new signer - gets filled out a small bit at a time.
            SignerInfo info = new SignerInfo();
            // with signed attributes, the attributes are signed, not the data.
            if (useSignedAttributes)
            {
                // Attributes are added in this order: content type, signing time (set to now),
                // message digest, then capabilities when any are given.
                info.SignedAttributes.SetPresent(true);
                // content type attribute
                AsnAttribute contentTypeAttribute = new AsnAttribute();
                contentTypeAttribute.AttributeType.Value = "1.2.840.113549.1.9.3";
                AlgorithmParamsAsn contentTypeValue = new AlgorithmParamsAsn();
                contentTypeValue.Value = "1.2.840.113549.1.7.1";
                contentTypeAttribute.Values.Add(contentTypeValue);
                // put in the outer container
                info.SignedAttributes.Add(contentTypeAttribute);
                // signing time attribute
                AsnAttribute signingTimeAttribute = new AsnAttribute();
                signingTimeAttribute.AttributeType.Value = "1.2.840.113549.1.9.5";
                Asn1Time signingTime = new Asn1Time();
                signingTime.SetNow();
                signingTimeAttribute.Values.Add(signingTime);
                info.SignedAttributes.Add(signingTimeAttribute);
                // message digest attribute
                AsnAttribute digestAttribute = new AsnAttribute();
                digestAttribute.AttributeType.Value = "1.2.840.113549.1.9.4";
                Asn1OctetString digestValue = new Asn1OctetString();
                // The message-digest attribute holds data exactly as passed in; no hashing happens
                // here.
                digestValue.Bytes = data;
                digestAttribute.Values.Add(digestValue);
                info.SignedAttributes.Add(digestAttribute);
                // add the S/MIME capabilities if any are to be included.
                if (StringUtil.IsNullOrEmpty(capabilities) == false)
                {
                    // put the algorithms into an array of strings
                    string[] algorithms = StringUtil.Split(capabilities, ",");
                    AsnAttribute capabilitiesAttribute = new AsnAttribute();
                    capabilitiesAttribute.AttributeType.Value = "1.2.840.113549.1.9.15";
                    CapabilityList capabilityList = new CapabilityList();
                    for (int idr = 0; idr < algorithms.Length; idr++)
                    {
                        // Each entry is split on '-'. "a-128" gives algorithm "a" with integer
                        // parameter 128, and "b" gives no parameters. A non-numeric suffix throws
                        // from Int32.Parse.
                        string[] parts = StringUtil.Split(algorithms[idr], "-");
                        AsnCapability capability = new AsnCapability();
                        capability.Algorithm.Value = parts[0];
                        if (parts.Length > 1 && (StringUtil.IsNullOrEmpty(parts[1])) == false)
                        {
                            AsnInteger keySize = new AsnInteger();
                            keySize.Value = (System.Int32.Parse(parts[1]));
                            capability.Parameters = keySize;
                        }
                        else
                        {
                            capability.Parameters.SetPresent(false);
                        }
                        capabilityList.Add(capability);
                    }
                    // put the algorithms into the attribute
                    capabilitiesAttribute.Values.Add(capabilityList);
                    info.SignedAttributes.Add(capabilitiesAttribute);
                }
                // The first byte is overwritten with 0x31, the DER SET tag, so the digest covers
                // the attributes encoded as a plain SET whatever tag Encode gave the field.
                // Without this, the digest would be over different bytes from the ones a verifier
                // rebuilds.
                byte[] encoded = info.SignedAttributes.Encode();
                // change the tag of the set.
                encoded[0] = 0x31;
                // digest the attributes, which are then signed.
                data = ComputeDigest(encoded, digest.Algorithm.Value);
            }
            // saltLength stays -1 and is passed unchanged both to the signing calls and to the PSS
            // parameters, so the two use the same value.
            int saltLength = -1;
            Object key = null;
            // Key type 1 is read as RSA parameters and key type 3 as an EC key. If direct
            // extraction throws, the parameter form is tried instead.
            if (certificate.GetKeyType() == 1)
            {
                try
                {
                    key = CertificateChainValidator2.ExtractRsaKey(certificate);
                }
                catch (System.Exception)
                {
                    key = CertificateChainValidator2.ExtractRsaParameters(certificate, true);
                }
            }
            else if (certificate.GetKeyType() == 3)
            {
                try
                {
                    key = CertificateChainValidator2.ExtractEcKey(certificate);
                }
                catch (System.Exception)
                {
                    key = CertificateChainValidator2.ExtractEcParameters(certificate, true);
                }
            }
            byte[] signature;
            try
            {
                string hashName = AlgorithmNames.GetName(digest.Algorithm.Value);
                if (certificate.GetKeyType() == 3)
                {
                    CipherEngine engine = null;
                    // An in-memory private key is used directly. Otherwise, only on Windows, a
                    // nonzero native key handle lets CipherEngine sign the hash. With neither,
                    // signing fails with 10198.
                    if (((EcKey)key).HasPrivateKey())
                    {
                        signature = BlobHelper.Sign(key, data, hashName, usePss, hashName, saltLength, true, signOption);
                    }
                    else if (ConfigurableBase.IsWindowsPlatform() && certificate.GetKeyHandle() != IntPtr.Zero)
                    {
                        IntPtr handle = certificate.GetKeyHandle();
                        engine = new CipherEngine();
                        engine.AttachEcKey(handle);
                        signature = engine.SignEcHash(data, 1);
                    }
                    else
                    {
                        throw new PgpException(10198, "Unable to sign data (No private keys)");
                    }
                }
                else
                {
                    // An RSA key counts as private only when the private exponent D is present and
                    // non-empty.
                    if (((RSAParameters)key).D != null && ((RSAParameters)key).D.Length > 0)
                    {
                        signature = BlobHelper.Sign(key, data, hashName, usePss, hashName, saltLength, false, signOption);
                    }
                    else if (ConfigurableBase.IsWindowsPlatform() && certificate.GetKeyHandle() != IntPtr.Zero)
                    {
                        IntPtr handle = certificate.GetKeyHandle();
                        CipherEngine engine = new CipherEngine();
                        engine.AttachRsaKey(handle);
                        signature = engine.SignRsaHash(data, hashName, usePss, hashName, saltLength);
                    }
                    else
                    {
                        throw new PgpException(10198, "Unable to sign data (No private keys)");
                    }
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                // Only CryptographicException is wrapped here; the 10198 PgpExceptions propagate
                // as they are.
                throw new PgpException((System.Exception)e, 10220, "Unable to sign data");
            }
            // version of the signer identifier
            if (identifierType == 0)
            {
                // issuer and serial number
                info.Version.Value = 1;
                // Version 1 pairs with issuer-and-serial identification, with the raw bytes copied
                // from the parsed signer. Version 3 pairs with a subject key identifier, and a
                // certificate without one fails with 10198.
                info.IssuerAndSerial.Issuer = signer.TbsCertificate.Issuer;
                info.IssuerAndSerial.Issuer.Raw = signer.TbsCertificate.Issuer.Raw;
                info.IssuerAndSerial.SerialNumber = signer.TbsCertificate.SerialNumber;
                info.IssuerAndSerial.SerialNumber.Bytes = signer.TbsCertificate.SerialNumber.Bytes;
            }
            // subject key identifier, version three.
            else if (identifierType == 1)
            {
                byte[] keyIdentifier = certificate.GetSubjectKeyIdentifier();
                if (keyIdentifier == null || keyIdentifier.Length == 0)
                {
                    throw new PgpException(10198, "Certificate not contain SubjectKeyIdentifier extension");
                }
                info.Version.Value = 3;
                info.SubjectKeyIdentifier.Bytes = keyIdentifier;
            }
            // copy in message digest algorithm id
            info.DigestAlgorithm = digest;
            // EC keys always get the EC public key OID, so usePss does not affect their algorithm
            // identifier. For RSA with PSS, the parameters carry the digest OID twice along with
            // the salt length.
            if (certificate.GetKeyType() == 3)
            {
                info.SignatureAlgorithm.Algorithm.Value = "1.2.840.10045.2.1";// EC public key
            }
            else if (usePss)
            {
                info.SignatureAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.10";// RSA-PSS
                RsaPssParams pssParams = new RsaPssParams(digest.Algorithm.Value, digest.Algorithm.Value, saltLength);
                info.SignatureAlgorithm.Parameters = pssParams;
            }
            else
            {
                info.SignatureAlgorithm.Algorithm.Value = "1.2.840.113549.1.1.1";// RSA
            }
            // set signature value.
            info.Signature.Bytes = signature;
            SignerInfo result = info;
            return result;
        }
    }
}
