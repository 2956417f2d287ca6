/*
 * Streaming pieces for CMS message handling. EnvelopedEncryptStream pulls plaintext from a source
 * ByteStream and yields an encoded EnvelopedData or AuthEnvelopedData message in phases: header,
 * encrypted content chunks, then trailer. MicCalculatingStream passes headers and content through
 * while hashing them into a MIC, and can send asynchronous MDN verification data once the source
 * ends. LineNormalizingStream buffers a source, can rewrite bare LF as CRLF, and lets callers push
 * bytes back in front of unread data. The three readers share one pattern: a private buffer with a
 * position and count, refilled by FillBuffer only when fully consumed, with a count of zero or
 * less marking end of data. DecodingWriter works the other way: callers push all input through
 * Write, which decodes it and feeds a CMS parser, then call Finish once to flush buffered content
 * to the ContentSink with the final flag.
 */
using System;
using System.IO;
using System.Security;

namespace SalesforceConnector
{
    /// <summary>
    /// Builds the whole encrypted message lazily. The constructor does all key transport and ASN.1
    /// work up front and keeps only the encoded header, the trailer and the cipher transform. Reads
    /// then step through state 0 (header), state 1 (content chunks, repeated), state 2 (trailer)
    /// and state 3 (end).
    /// </summary>
    internal sealed class EnvelopedEncryptStream : ByteStream
    {
        private System.Security.Cryptography.ICryptoTransform transform = null;
        private ILogSink log = null;
        private ByteStream source = null;
        private byte[] outBuffer = null;
        /// <summary>
        /// Bytes held back from the previous chunk, empty at the start. It always carries the tail
        /// that did not fill a cipher block, and at end of input it becomes the input of
        /// TransformFinalBlock.
        /// </summary>
        private byte[] remainder = new byte[0];
        /// <summary>
        /// Read position and length within outBuffer. FillBuffer resets both, and a count of zero
        /// after a fill means end of output.
        /// </summary>
        private int outPos = 0;
        private int outCount = 0;
        /// <summary>
        /// Header and trailer are the two halves of the encoded CMS structure, split at the offset
        /// the builder reports. Encrypted content segments are emitted between them.
        /// </summary>
        private byte[] header = null;
        private byte[] trailer = null;
        /// <summary>
        /// Only moves forward (0 header, 1 content, 2 trailer, 3 done), so each part of the message
        /// is produced exactly once and in order.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Text encrypted ahead of the source data. It is seeded into remainder when the header is
        /// emitted, so it has to fit in the 65536-byte chunk array of FillBuffer.
        /// </summary>
        private String initialContent = "";
        private bool isGcm = false;

        internal EnvelopedEncryptStream(ByteStream source, String initialContent, ICertificateRecord certificates, int certificateCount, String algorithmOid, int keySize, bool useOaep, String oaepHash, String mgfHash, String oaepParams, int recipientIdType, ILogSink log)
        {
            this.source = source;
            this.initialContent = initialContent;
            this.log = log;
            // These three OIDs are the AES-GCM identifiers for 128, 192 and 256-bit keys. The flag
            // switches the whole build to AuthEnvelopedData with a 12-byte nonce and a 16-byte
            // tag.
            isGcm = algorithmOid.Equals("2.16.840.1.101.3.4.1.6") || algorithmOid.Equals("2.16.840.1.101.3.4.1.26") || algorithmOid.Equals("2.16.840.1.101.3.4.1.46");
            RecipientCertificate[] recipients = new RecipientCertificate[certificateCount];
            IPublicKeyData[] publicKeys = new IPublicKeyData[certificateCount];
            for (int index = 0; index < certificateCount; index++)
            {
                // Certificates are numbered from one in the error message, so the message matches
                // the caller's count.
                if (certificates[index] == null)
                    throw new ProtocolException(10202, "Certificate " + (index + 1) + " was null.");
                recipients[index] = new RecipientCertificate();
                recipients[index].H(((CertificateRecord)certificates[index]).n());
                String keyAlgorithm = recipients[index].t.hjc.t.n.X;
                // DSA keys can only sign, so a certificate whose key algorithm is the DSA OID is
                // rejected before any key is encrypted.
                if (EncodingHelper.AL(keyAlgorithm, "1.2.840.10040.4.1"))
                    throw new ProtocolException(10199, "The encryption certificate is a DSA certificate and cannot be used for encryption. Please specify an RSA certificate.");
                publicKeys[index] = recipients[index].t.hjc.hix;
            }

            // Algorithms under the 2.16.840.1.101.3.4.1 arc (AES) get a 16-byte IV and the older
            // ciphers an 8-byte one. GCM then overrides this with the 12-byte nonce length.
            byte[] iv = new byte[algorithmOid.StartsWith("2.16.840.1.101.3.4.1", System.StringComparison.Ordinal) ? 16 : 8];
            if (isGcm)
                iv = new byte[12];
            byte[][] encryptedKeys = new byte[certificateCount][];
            // Fixed-size algorithms ignore the caller's keySize: 3DES takes 192 bits, DES 64 and
            // RC4 128. For every other algorithm the caller's value stands.
            if (algorithmOid.Equals("1.2.840.113549.3.7"))
                keySize = 192;
            else if (algorithmOid.Equals("1.3.14.3.2.7"))
                keySize = 64;
            else if (algorithmOid.Equals("1.2.840.113549.3.4"))
                keySize = 128;
            // The key is allocated in whole bytes. For example, keySize 256 gives a 32-byte key,
            // while 100 is rejected here.
            if ((keySize % 8) != 0)
                throw new ProtocolException(10194, "Illegal encryption key size.");

            byte[]  contentKey = new byte[keySize / 8];
            // Both arrays are handed to ByteBuffer.V here, and these same instances later go into
            // the encoded parameters and into the cipher. That keeps the IV written to the message
            // identical to the one used for encryption.
            ByteBuffer generator = new ByteBuffer();
            generator.V(iv);
            generator.V(contentKey);
            // The label starts as ByteArrays.j. Once OAEP parameters are given, it is replaced for
            // this and all later recipients, and the same label is later written into each
            // recipient's pSpecified parameter.
            byte[]  oaepLabel = ByteArrays.j;
            for (int index = 0; index < certificateCount; index++)
            {
                Object keyParameters = null;
                // EC keys reach CipherFactory.G as a builder holding the key's algorithm parameter
                // OID and the key bytes. All other keys are read as an RSA modulus and exponent.
                if (CertificateFormatter.dN(recipients[index].t.hjc).Equals("IdEcPublicKey"))
                {
                    RsaPublicKeyBuilder ecKey = new RsaPublicKeyBuilder();
                    ecKey.O(((ObjectIdentifier)recipients[index].t.hjc.t.u).X);
                    ecKey.A(publicKeys[index].S);
                    keyParameters = ecKey;
                }
                else
                {
                    keyParameters = new System.Security.Cryptography.RSAParameters() { Modulus = ((IRsaKeyComponents)publicKeys[index]).t.S, Exponent = ((IRsaKeyComponents)publicKeys[index]).K.S };
                }

                try
                {
                    if (useOaep && !EncodingHelper.UK(oaepParams))
                    {
                        Log(log, 2, "OAEPParams: " + oaepParams, "ENCRYPT");
                        oaepLabel = EncodingHelper.U(8, EncodingHelper.Go(oaepParams));
                    }
                    // The OAEP hash defaults to sha1 and the mask-generation hash defaults to the
                    // OAEP hash. Both values persist into the recipient-info loop below, which
                    // encodes the same choices.
                    if (EncodingHelper.UK(oaepHash))
                        oaepHash = "sha1";
                    if (EncodingHelper.UK(mgfHash))
                        mgfHash = oaepHash;
                    // The same content key is wrapped once per recipient with that recipient's
                    // public key, so each of them can recover it.
                    encryptedKeys[index] = CipherFactory.G(keyParameters, contentKey, useOaep, oaepLabel, (Object)oaepHash, mgfHash);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new ProtocolException(ex, 10220, "Unable to encrypt data");
                }
            }

            CmsBuilder         cms = new CmsBuilder();
            cms.O.X = isGcm ? "1.2.840.113549.1.9.16.1.23" : "1.2.840.113549.1.7.3";  // envelopedData
            // The AuthEnvelopedData writer is handled as an EnvelopedDataWriter throughout. Only
            // the GCM block further down reaches its extra members.
            EnvelopedDataWriter envelope = isGcm ? (EnvelopedDataWriter)new AuthEnvelopedDataWriter() : (EnvelopedDataWriter)new EnvelopedDataWriter();
            envelope.u.S = 0;

            // Add recipient info for each certificate
            for (int index = 0; index < certificateCount; index++)
            {
                Log(log, 1, "Encrypting with certificate: \"" + CertificateFormatter.df(((CertificateRecord)certificates[index]).FC()) + "\"", "ENCRYPT");
                KeyTransRecipientInfo recipientInfo = new KeyTransRecipientInfo();
                recipientInfo.his.S = encryptedKeys[index];
                // Type 0 identifies the recipient by fields copied from the parsed certificate,
                // with version 0. Any other type uses version 2 with the identifier returned by
                // the certificate's FB().
                if (recipientIdType == 0)
                {
                    recipientInfo.p.S = 0;
                    recipientInfo.t.Q = recipients[index].t.hja;
                    recipientInfo.t.Q.m = recipients[index].t.hja.m;
                    recipientInfo.t.b = recipients[index].t.hiz;
                    recipientInfo.t.b.f = recipients[index].t.hiz.S;
                }
                else
                {
                    recipientInfo.p.S = 2;
                    recipientInfo.o.S = ((CertificateRecord)certificates[index]).FB();
                }
                // The key-encryption algorithm is RSAES-OAEP or plain rsaEncryption. The NULL
                // parameters set next are replaced by the OAEP parameter structure when OAEP is
                // used.
                recipientInfo.l.n.X = useOaep ? "1.2.840.113549.1.1.7" : "1.2.840.113549.1.1.1";
                recipientInfo.l.u = new NullParameters();
                if (useOaep)
                {
                    // Records the digest, the MGF digest and the label, so the encoded parameters
                    // match exactly what CipherFactory.G used for this recipient's key.
                    IDS oaepParameters = new IDS();
                    oaepParameters.m = new AlgorithmIdentifierBuilder();
                    oaepParameters.m.n.X = IDF.p(oaepHash);
                    oaepParameters.v = new MgfAlgorithm();
                    if (EncodingHelper.UK(mgfHash))
                        mgfHash = oaepHash;
                    oaepParameters.v.F.n.X = IDF.p(mgfHash);
                    oaepParameters.p = new AlgorithmIdentifierBuilder();
                    oaepParameters.p.n.X = "1.2.840.113549.1.1.9"; // id-pSpecified
                    OctetStringParameters labelParameters = new OctetStringParameters();
                    labelParameters.S = oaepLabel;
                    oaepParameters.p.u = labelParameters;
                    recipientInfo.l.u = oaepParameters;
                }
                ((EnvelopedDataWriter)envelope).A.L(recipientInfo);
            }

            ((EnvelopedDataWriter)envelope).q.a.X = "1.2.840.113549.1.7.1"; // "PKCS #7 data type"
            ((EnvelopedDataWriter)envelope).q.K.n.X = algorithmOid;
            IPublicKeyData ivParameters = null;
            // RC2 carries its IV together with the effective key size, and GCM carries the nonce
            // with a 16-byte ICV length. Every other cipher carries the IV as a bare OCTET STRING.
            if (algorithmOid.Equals("1.2.840.113549.3.2"))
            {
                ivParameters = new IDX();
                ((IDX)ivParameters).k.S = iv;
                ((IDX)ivParameters).t(keySize);
            }
            else if (isGcm)
            {
                ivParameters = new IDY();
                ((IDY)ivParameters).p.S = iv;
                ((IDY)ivParameters).G.S = 16;
            }
            else
            {
                ivParameters = new OctetStringParameters(iv);
            }
            /* If there's no IV required, don't encode a zero-length string */
            if (algorithmOid.Equals("1.2.840.113549.3.4"))
            {
                ((EnvelopedDataWriter)envelope).q.K.u.J(false);
            }
            else
            {
                ((EnvelopedDataWriter)envelope).q.K.u = ivParameters;
            }
            // GCM messages get authenticated attributes (content type and signing time) plus a
            // 16-byte MAC placeholder. The placeholder is encoded into the trailer now and
            // overwritten with the real tag in state 2 of FillBuffer, after all content is
            // encrypted.
            if (isGcm)
            {
                AuthEnvelopedDataWriter authEnvelope = (AuthEnvelopedDataWriter)envelope;
                authEnvelope.v.J(true);
                SignedAttribute contentTypeAttribute = new SignedAttribute();
                contentTypeAttribute.B.X = "1.2.840.113549.1.9.3";
                ObjectIdentifier contentType = new ObjectIdentifier();
                contentType.X = "1.2.840.113549.1.7.1";
                contentTypeAttribute.S.L(contentType);
                authEnvelope.v.L(contentTypeAttribute);
                SignedAttribute signingTimeAttribute = new SignedAttribute();
                signingTimeAttribute.B.X = "1.2.840.113549.1.9.5";
                SigningTimeAttribute signingTime = new SigningTimeAttribute();
                signingTime.G();
                signingTimeAttribute.S.L(signingTime);
                authEnvelope.v.L(signingTimeAttribute);
                authEnvelope.E.S = new byte[16];
            }

            // Build top-level EnvelopedData structure
            cms.t.p = envelope;
            EnvelopeWriter.L(log, envelope, "ENCRYPT");
            EncodedSegment encoded = cms.L();
            // encoded.S is the split offset. Everything before it is the header and everything
            // from it to the end is the trailer, so content can be streamed in between without
            // holding the whole message.
            header = EncodingHelper.r(encoded.V, 0, encoded.S);
            trailer = EncodingHelper.r(encoded.V, encoded.S, encoded.V.Length - encoded.S);
            System.Security.Cryptography.SymmetricAlgorithm cipher = null;
            try
            {
                // Only these OIDs map to a cipher. Any other algorithm is rejected here, after the
                // envelope has already been built.
                if (algorithmOid.Equals("1.2.840.113549.3.7"))
                    cipher = CipherFactory.C("3des");
                else if (algorithmOid.Equals("1.2.840.113549.3.2"))
                    cipher = CipherFactory.C("rc2");
                else if (algorithmOid.Equals("1.3.14.3.2.7"))
                    cipher = CipherFactory.C("des");
                else if (algorithmOid.Equals("1.2.840.113549.3.4"))
                    cipher = CipherFactory.C("rc4");
                else if (algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42"))
                    cipher = CipherFactory.C("aes");
                else if (isGcm)
                    cipher = CipherFactory.C("aes-gcm");
                else
                    throw new ProtocolException(10194, "Unsupported encryption algorithm \"" + algorithmOid + "\".");

                Log(log, 1, "Using encryption algorithm: \"" + AlgorithmNameLookup.U(algorithmOid) + "\"", "ENCRYPT");
                if (isGcm)
                {
                    // The authenticated attributes are encoded under context tag [1] (0xa1) but
                    // are authenticated as a SET (0x31). The first byte is therefore swapped
                    // before the encoding is used as additional authenticated data.
                    byte[] authData = ((AuthEnvelopedDataWriter)envelope).v.p();
                    if (authData[0] == 0xa1)
                        authData[0] = 0x31;
                    // GCM runs without padding and with a 128-bit tag, which matches the 16-byte
                    // ICV length encoded above.
                    CipherFactory.J(cipher, System.Security.Cryptography.PaddingMode.None);
                    ((CipherExtensions)cipher).L(128);
                    transform = ((CipherExtensions)cipher).f(contentKey, iv, authData);
                }
                else
                {
                    // PKCS7 padding is why FillBuffer always holds back the last block for
                    // TransformFinalBlock.
                    CipherFactory.J(cipher, System.Security.Cryptography.PaddingMode.PKCS7);
                    transform = cipher.CreateEncryptor(contentKey, iv);
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ProtocolException(10220, "Unable to encrypt data");
            }
        }

        /// <summary>
        /// Returns 0 to 255 for data, and -1 once FillBuffer produces nothing, which only happens
        /// in state 3.
        /// </summary>
        public override int ReadByte()
        {
            if (outPos >= outCount)
            {
                FillBuffer();
                if (outCount <= 0)
                    return -1;
            }
            return outBuffer[outPos++];
        }

        public override int Read(byte[] buffer)
        {
            return ReadBlock(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Loops over FillBuffer until length bytes are copied or output ends, so one call may span
        /// header, content and trailer. At end of output it returns 0, not -1.
        /// </summary>
        public override int ReadBlock(byte[] buffer, int offset, int length)
        {
            int total = 0;
            while (total < length)
            {
                if (outPos >= outCount)
                {
                    FillBuffer();
                }

                if (outCount > 0)
                {
                    int chunk = Math.Min(length - total, outCount - outPos);
                    ArrayUtil.m(outBuffer, outPos, buffer, offset + total, chunk);
                    total += chunk;
                    outPos += chunk;
                }
                else
                    /* No more data, exit early */
                    break;
            }

            int result = total;
            return result;
        }

        public override int Available()
        {
            // Counts unread output plus what the source reports. It leaves out held-back remainder
            // and encryption overhead, so it is only an estimate.
            int available = (outCount - outPos) + source.Available();
            int result = available > 0 ? available : 0;
            return result;
        }

        public override void Close()
        {
            source.Close();
        }

        /// <summary>
        /// Each call replaces outBuffer with the next piece of the message, chosen by state.
        /// </summary>
        void FillBuffer()
        {
            outCount = outPos = 0;
            switch (state)
            {
                case 0:
                    // Emits a copy of the header. Initial content becomes the first remainder, so
                    // it is encrypted before any source bytes.
                    outBuffer = EncodingHelper.e(header);
                    outCount = outBuffer.Length;
                    state = 1;
                    if (initialContent.Length > 0)
                        remainder = EncodingHelper.Go(initialContent);
                    break;
                case 1:
                    {
                        /* Copy the remainder from the last block, fill it out with new
                           data, and encrypt it */
                        byte[] data = new byte[65536];
                        ArrayUtil.m(remainder, 0, data, 0, remainder.Length);
                        // New bytes are read into the space after the carried-over bytes. A result
                        // of zero or less means the source is finished and leads to the
                        // final-block branch.
                        outCount = source.ReadBlock(data, remainder.Length, data.Length - remainder.Length);
                        if (outCount > 0)
                        {
                            /* Adjust the count to account for the remainder from the last block
                               and chop off the last partial block, which will be added to the
                               next block by an update */
                            outCount += remainder.Length;
                            // With a 16-byte block, 4 carried bytes plus 100 read make 104; 104 %
                            // 16 is 8, so 96 bytes are encrypted and 8 are carried. A total of 112
                            // would instead keep a full 16-byte block back, so the final call
                            // always gets input.
                            int partial = outCount % transform.InputBlockSize;
                            int kept = (partial == 0) ? transform.InputBlockSize : partial;
                            outCount -= kept;
                            remainder = EncodingHelper.r(data, outCount, kept);
                            // With less than one block of new data nothing can be encrypted yet.
                            // FillBuffer runs again to read more, rather than returning an empty
                            // buffer that callers would take as end of output.
                            if (outCount == 0)
                            {
                                FillBuffer();
                                return;
                            }
                            byte[] encrypted = new byte[outCount];
                            try
                            {
                                outCount = transform.TransformBlock(data, 0, outCount, encrypted, 0);
                            }
                            catch (Exception ex)
                            {
                                throw new CryptoFailureException(10220, "Unknown crypto error: " + ProtocolException.X(ex));
                            }
                            // The six extra bytes cover the largest header WriteOctetStringHeader
                            // writes: tag, length marker and up to four length bytes.
                            outBuffer = new byte[outCount + 6];
                            // Each encrypted chunk becomes its own definite-length OCTET STRING
                            // segment of the content.
                            int headerLength = WriteOctetStringHeader(outBuffer, outCount);
                            ArrayUtil.m(encrypted, 0, outBuffer, headerLength, outCount);
                            outCount += headerLength;
                        }
                        else
                        {
                            /* Flush any remaining data and encrypt and pad it, and finish off
                               the encryption */
                            try
                            {
                                // Encrypts and pads the held-back bytes (empty when the source was
                                // empty) and completes the cipher. For GCM this also makes the tag
                                // available for state 2.
                                byte[] finalBlock = transform.TransformFinalBlock(remainder, 0, remainder.Length);
                                outBuffer = new byte[finalBlock.Length + 6];
                                int headerLength = WriteOctetStringHeader(outBuffer, finalBlock.Length);
                                ArrayUtil.m(finalBlock, 0, outBuffer, headerLength, finalBlock.Length);
                                outCount = headerLength + finalBlock.Length;
                                state = 2;
                            }
                            catch (Exception ex)
                            {
                                throw new CryptoFailureException(10192, "Could not decode message.");
                            }
                        }
                        break;
                    }
                case 2:
                    /* Place the authentication tag into the reserved MAC field of the trailer */
                    if (transform is IAuthTagProvider)
                    {
                        // The 18-byte pattern is tag 0x04, length 0x10 and the 16-byte reserved
                        // MAC value. The real tag is copied over the 16 bytes that follow the 04
                        // 10 header at the offset found in the trailer.
                        byte[] tag = ((IAuthTagProvider)transform).bQ();
                        byte[] tagField = new byte[18];
                        tagField[0] = 0x04;
                        tagField[1] = 0x10;
                        int tagOffset = ByteBuilder.H(trailer, tagField);
                        ArrayUtil.m(tag, 0, trailer, tagOffset + 2, tag.Length);
                    }
                    // After the trailer the state becomes 3, where FillBuffer leaves outCount at
                    // 0, so every later read reports end of output.
                    outBuffer = EncodingHelper.e(trailer);
                    outCount = outBuffer.Length;
                    state = 3;
                    Log(log, 1, "Encryption complete", "INFO");
                    break;
                case 3:
                    break;
            }
        }

        /// <summary>
        /// Writes a DER OCTET STRING tag and length and returns how many bytes it used. Lengths
        /// under 128 take one length byte. Longer lengths use 0x80 plus the count of big-endian
        /// length bytes, so 300 (0x012C) becomes 04 82 01 2C, four bytes in all.
        /// </summary>
        private static int WriteOctetStringHeader(byte[] buffer, int length)
        {
            int pos = 0;
            buffer[pos++] = 4;
            if (length < 128)
            {
                buffer[pos++] = (byte)length;
            }
            else
            {
                int lengthBytes = 0;
                // Finds the highest non-zero byte of length, which decides whether 1 to 4 length
                // bytes follow the marker.
                for (int index = 0; index < 4; index++)
                {
                    if ((length >> (8 * index)) != 0)
                    {
                        lengthBytes = index + 1;
                    }
                }
                buffer[pos++] = (byte)(0x80 | lengthBytes);
                for (int index = lengthBytes; index > 0; index--)
                {
                    buffer[pos] = (byte)((length >> (8 * index - 8)) & 0xff);
                    pos++;
                }
            }

            int result = pos;
            return result;
        }

        private static void Log(ILogSink sink, int level, String message, String category)
        {
            // Logs only when a sink exists, its level is at least the message level and gwF()
            // returns true.
            if (sink != null && sink.gwN() >= level && sink.gwF())
                sink.oI(level, message, category);
        }
    }

    /* The MIC-calculating InputStream */
    internal sealed class MicCalculatingStream : ByteStream
    {
        private int position;
        /// <summary>
        /// Selects the digest: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512. Any other
        /// value computes no MIC.
        /// </summary>
        private int micAlgorithm = 0;
        private int count = 0;
        private bool finished = false;
        private byte[] buffer = new byte[65536];
        /// <summary>
        /// Null until the source has been read to the end, when Complete finalizes the hash.
        /// </summary>
        private byte[] digest = null;
        /// <summary>
        /// When non-empty, reaching end of data sends async MDN verification data to this location.
        /// </summary>
        private String asyncMdnLocation = "";
        private String mdnOptions = "";
        private String asyncMdnName = "";
        private String customData = "";
        private ByteStream source = null;
        private HashDigest hash = null;

        /// <summary>
        /// Headers are hashed and placed at the start of the read buffer. The first reads therefore
        /// return them before any source data, and the MIC covers headers and content together.
        /// </summary>
        public MicCalculatingStream(ByteStream source, String headers, int micAlgorithm)
        {
            this.source = source;
            this.micAlgorithm = micAlgorithm;
            InitDigest();
            // Makes the headers end with a blank line: "A: b\r\n" gains one CRLF and "A: b" gains
            // two. Empty headers stay empty and add nothing to the hash.
            if (headers.Length > 0 && !headers.EndsWith("\r\n\r\n", System.StringComparison.Ordinal))
            {
                if (headers.EndsWith("\r\n", System.StringComparison.Ordinal))
                    headers += "\r\n";
                else
                    headers += "\r\n\r\n";
            }

            byte[] headerBytes = EncodingHelper.Go(headers);
            UpdateDigest(headerBytes);
            // Headers are copied into the 65536-byte buffer, so they must fit in it.
            ArrayUtil.m(headerBytes, 0, buffer, 0, headerBytes.Length);
            count = headerBytes.Length;
        }

        /// <summary>
        /// Must be called before the source is exhausted, because Complete reads these values once,
        /// at end of data.
        /// </summary>
        public void SetMdnContext(String location, String options, String name, String data)
        {
            asyncMdnLocation = location;
            mdnOptions = options;
            asyncMdnName = name;
            customData = data;
        }

        /// <summary>
        /// Returns the raw digest. It is null before end of data, or when no algorithm was
        /// selected.
        /// </summary>
        public byte[] GetDigest()
        {
            byte[] result = digest;
            return result;
        }

        public byte[] GetEncodedDigest()
        {
            byte[] result = digest == null ? null : EncodingHelper.A(digest, false);
            return result;
        }

        public override int ReadByte()
        {
            if (position >= count)
            {
                FillBuffer();
            }
            if (count <= 0)
            {
                return -1;
            }
            return buffer[position++] & 0xff;
        }

        public override int Read(byte[] data)
        {
            int result = ReadBlock(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Starts with ReadByte, so an exhausted stream returns -1 instead of 0. After that it
        /// copies whole runs from the buffer, refilling as needed, until length bytes are copied or
        /// the source ends.
        /// </summary>
        public override int ReadBlock(byte[] data, int offset, int length)
        {
            int first = ReadByte();
            if (first == -1)
                return -1;
            data[offset] = (byte)first;
            int total = 1;
            while (total < length)
            {
                if (position >= count)
                {
                    FillBuffer();
                }
                if (count <= 0)
                {
                    break;
                }
                int chunk = Math.Min(length - total, count - position);
                BufferCopy.X(buffer, position, data, offset + total, chunk);
                total += chunk;
                position += chunk;
            }

            int result = total;
            return result;
        }

        /*
            This method asks the underlying InputStream how much data it can provide to us.
        
            @return            number of bytes that can be read from this Object
         */
        public override int Available()
        {
            int result = source.Available();
            return result;
        }

        /*
            This method tells the underlying InputStream to free up any resources that it
            may have had allocated.
         */
        public override void Close()
        {
            source.Close();
        }

        /// <summary>
        /// Only bytes from the source are hashed here, since the header bytes were hashed in the
        /// constructor. A count of zero or less finalizes the MIC.
        /// </summary>
        void FillBuffer()
        {
            count = source.ReadBlock(buffer, 0, buffer.Length);
            position = 0;
            if (count <= 0)
            {
                Complete();
            }
            else
            {
                UpdateDigest(buffer, 0, count);
            }
        }

        private void InitDigest()
        {
            try
            {
                // md5 is created only when ByteArrays.egq is false. Otherwise hash stays null and
                // code 2 produces no MIC.
                if (micAlgorithm == 2)
                {
                    if (!ByteArrays.egq)
                        hash = new HashDigest("md5");
                }
                if (micAlgorithm == 1)
                    hash = new HashDigest("sha1");
                if (micAlgorithm == 4)
                    hash = new HashDigest("sha-256");
                if (micAlgorithm == 5)
                    hash = new HashDigest("sha-384");
                if (micAlgorithm == 6)
                    hash = new HashDigest("sha-512");
                if (micAlgorithm == 3)
                    hash = new HashDigest("sha-224");
                if (hash != null)
                    hash.q();
            }
            catch (Exception ex)
            {
                throw new ProtocolException(10220, "Unknown crypto error: " + ProtocolException.X(ex));
            }
        }

        private void UpdateDigest(byte[] data)
        {
            if (hash != null)
                hash.q(data);
        }

        private void UpdateDigest(byte[] data, int offset, int length)
        {
            if (hash != null)
                hash.p(data, offset, length);
        }

        private void Complete()
        {
            // The finished flag makes this run only once, even though FillBuffer can be called
            // again after end of data.
            if (!finished)
            {
                finished = true;
                if (hash != null)
                    digest = hash.O();
                // Builds a verification record from the MIC header line, the MDN options and, when
                // present, the custom data. The record is written through an MdnSenderStream to
                // the given location and name.
                if (!asyncMdnLocation.Equals(""))
                {
                    TextBuilder     text = new TextBuilder();
                    text.gFZ("<AsyncMDNVerificationData>\n");
                    text.gFZ("<OriginalContentMIC>" + GetMicHeader() + "</OriginalContentMIC>\n");
                    text.gFZ("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
                    if (!EncodingHelper.UK(customData))
                        text.gFZ("<CustomData>" + customData + "</CustomData>\n");
                    text.gFZ("</AsyncMDNVerificationData>\n");
                    MdnTarget         target = new MdnTarget(asyncMdnLocation, asyncMdnName);
                    byte[]      data = EncodingHelper.Go(text.H());
                    MdnSenderStream         output = null;
                    try
                    {
                        output = new MdnSenderStream(target);
                        output.PK(data, 0, data.Length);
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Write failures become a ProtocolException with code 10614. Errors while
                        // closing are swallowed so they do not replace that outcome.
                        throw new ProtocolException(ex, 10614, ProtocolException.X(ex));
                    }
                    finally
                    {
                        try
                        {
                            if (output != null)
                                output.gSl();
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the encoded digest followed by the algorithm name and CRLF, e.g.
        /// "&lt;digest&gt;, sha-256\r\n". Before the digest exists it returns an empty string.
        /// </summary>
        public String GetMicHeader()
        {
            String mic = "";
            if (digest != null)
            {
                mic += EncodingHelper.Gy(GetEncodedDigest());
                if (micAlgorithm == 2)
                    mic += ", md5\r\n";
                else if (micAlgorithm == 1)
                    mic += ", sha1\r\n";
                else if (micAlgorithm == 4)
                    mic += ", sha-256\r\n";
                else if (micAlgorithm == 5)
                    mic += ", sha-384\r\n";
                else if (micAlgorithm == 6)
                    mic += ", sha-512\r\n";
                else if (micAlgorithm == 3)
                    mic += ", sha-224\r\n";
            }

            String result = mic;
            return result;
        }
    }

    /// <summary>
    /// Buffered reader over a source. With normalization on, every LF not preceded by CR becomes
    /// CRLF as data is pulled in, and Prepend can push bytes back ahead of unread data.
    /// </summary>
    internal sealed class LineNormalizingStream : ByteStream
    {
        private byte[] buffer = new byte[4096];
        private int position = 0;
        private int count = 0;
        private ByteStream source = null;
        private bool normalizeLineEndings = false;

        public LineNormalizingStream(ByteStream source)
        {
            this.source = source;
        }

        public LineNormalizingStream(ByteStream source, bool normalizeLineEndings) : this(source)
        {
            this.normalizeLineEndings = normalizeLineEndings;
        }

        public override int Available()
        {
            int available = (count - position) + source.Available();
            int result = available > 0 ? available : 0;
            return result;
        }

        /// <summary>
        /// Copies from the buffer and refills it until length bytes are copied. It returns -1 only
        /// when nothing at all was read, otherwise the count so far.
        /// </summary>
        public override int ReadBlock(byte[] data, int offset, int length)
        {
            int total = 0;
            while (total < length)
            {
                if (position >= count)
                {
                    FillBuffer();
                    if (count == 0)
                    {
                        int result = ((total == 0) ? -1 : total);
                        return result;
                    }
                }

                int chunk = length - total;
                if (count - position < chunk)
                    chunk = count - position;
                ArrayUtil.m(buffer, position, data, offset, chunk);
                position += chunk;
                offset += chunk;
                total += chunk;
            }

            int read = total;
            return read;
        }

        public override int Read(byte[] data)
        {
            int result = ReadBlock(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Unlike ReadBlock, end of data is reported here by an IOException, not by -1.
        /// </summary>
        public override int ReadByte()
        {
            if (position >= count)
            {
                FillBuffer();
                if (count == 0)
                    throw new System.IO.IOException("No more data.");
            }

            int result = buffer[position++] & 0xff;
            return result;
        }

        public override void Close()
        {
            source.Close();
        }

        /// <summary>
        /// Places data in front of the unread bytes; 5 new bytes before 3 unread give a count of 8.
        /// The buffer stays at least 4096 bytes and grows to newCount when larger. Prepended bytes
        /// never pass through FillBuffer, so they skip line-ending conversion.
        /// </summary>
        public void Prepend(byte[] data)
        {
            int newCount = data.Length + count - position;
            byte[] newBuffer = new byte[newCount > 4096 ? newCount : 4096];
            ArrayUtil.m(data, 0, newBuffer, 0, data.Length);
            ArrayUtil.m(buffer, position, newBuffer, data.Length, count - position);
            buffer = newBuffer;
            position = 0;
            count = newCount;
        }

        void FillBuffer()
        {
            /* Get data from underlying layer */
            if (normalizeLineEndings)
            {
                position = count = 0;
                // Reads one byte short of the buffer, so a trailing CR can be followed by one more
                // byte without overflowing it.
                count = source.ReadBlock(buffer, position, 4096 - 1);
                if (count < 0)
                    count = 0;
                if (count > 0)
                {
                    // If the data ends with a CR, read one more byte so that a CRLF pair is not split
                    if ((buffer[count - 1] == 0x0d) && source.ReadBlock(buffer, count, 1) == 1)
                        count++;

                    ByteBuilder output = new ByteBuilder(count);
                    int start = 0;
                    int index = 0;
                    while (index < count)
                    {
                        // An LF at index 0 counts as bare. The CR look-ahead above keeps a CRLF
                        // pair from being split across fills, so such an LF really is bare.
                        // Example: "a\nb\r\n" becomes "a\r\nb\r\n".
                        if (buffer[index] == 0xa && (index == 0 || (index > 0 && buffer[index - 1] != 0xd)))
                        {
                            output.V(buffer, start, index);
                            output.e("\r\n");
                            start = (index + 1);
                        }
                        index++;
                    }
                    if (start < count)
                        output.V(buffer, start, count);
                    // Converted data that still fits is copied back into the buffer. Otherwise the
                    // buffer is replaced by the larger output array, which later fills keep using.
                    if (output.i() <= 4096)
                    {
                        ArrayUtil.m(output.q(), 0, buffer, 0, output.i());
                    }
                    else
                    {
                        buffer = output.q();
                    }
                    count = output.i();
                }
            }
            else
            {
                position = count = 0;
                count = source.ReadBlock(buffer, position, 4096);
                if (count < 0)
                    count = 0;
            }
        }
    }

    /// <summary>
    /// Push-side decoder: callers Write raw message bytes and finally call Finish. Bytes are
    /// optionally base64-decoded and parsed by the CmsBuilder built around this object, and
    /// decompressed content is delivered to the ContentSink.
    /// </summary>
    internal sealed class DecodingWriter : IByteSource
    {
        private ContentSink sink = null;
        private CmsBuilder cms = null;
        /// <summary>
        /// Bytes the parser has not yet consumed. They are placed in front of the data of the next
        /// Write.
        /// </summary>
        private byte[] pending = new byte[0];
        private int bufferedCount = 0;
        /// <summary>
        /// Collects content passed to Append until a batch is large enough to decompress.
        /// </summary>
        private byte[] buffer = new byte[65536];
        private Decompressor decompressor = new Decompressor();
        private Base64Decoder base64Decoder = null;
        private ContentBoundaryScanner boundaryScanner = new ContentBoundaryScanner();
        /// <summary>
        /// When true, output goes to the sink's PP method instead of PK.
        /// </summary>
        private bool writeDirect = false;

        internal DecodingWriter(ContentSink sink, String headers, bool writeDirect)
        {
            this.sink = sink;
            this.writeDirect = writeDirect;
            cms = new CmsBuilder((IByteSource)this);
            // To compare keywords case-insensitively, we convert to lower case
            headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (headers.Contains("content-transfer-encoding: base64"))
            {
                // Base64-encoded content is decoded before it is processed.
                base64Decoder = new Base64Decoder();
            }
        }

        public int Write(byte[] data, int offset, int length)
        {
            int result;
            try
            {
                // When the boundary scanner takes the input, only the span it reports is
                // processed, and a zero-length span returns 0 because nothing is ready yet. The
                // scanner can also turn on base64 decoding when the headers did not.
                if (boundaryScanner.r(data, offset, length))
                {
                    data = boundaryScanner.r();
                    offset = boundaryScanner.k();
                    length = boundaryScanner.L();
                    if (length == 0)
                    {
                        return 0;
                    }
                    if (base64Decoder == null && boundaryScanner.O())
                        base64Decoder = new Base64Decoder();
                }
                if (base64Decoder != null)
                {
                    data = base64Decoder.G(data, offset, length);
                    offset = 0;
                    length = data.Length;
                }
                // Append the provided data to the existing buffer and then decode/decompress/decrypt it
                byte[] combined = new byte[pending.Length + length];
                ArrayUtil.m(pending, 0, combined, 0, pending.Length);
                ArrayUtil.m(data, offset, combined, pending.Length, length);
                // Ic returns how many bytes it consumed from the combined array, and the rest is
                // kept. Example: 10 pending plus 100 new with 90 consumed leaves 20 pending and
                // returns 90. The result therefore counts combined bytes, not the caller's input.
                int consumed = cms.Ic(combined, 0);

                // Remove fully processed data from the buffer
                pending = new byte[combined.Length - consumed];
                ArrayUtil.m(combined, consumed, pending, 0, combined.Length - consumed);
                result = consumed;
            }
            catch (Exception ex)
            {
                // A parser error with code 447 keeps that code as "Missing data". Every other
                // failure becomes code 10501.
                if (ex is ProtocolException && ((ProtocolException)ex).t() == 447)
                    throw new DecodingException(ex, 447, "Missing data.");
                throw new DecodingException(ex, 10501, "Decompression failed.");
            }

            return result;
        }

        /*
            This is used to provide newly available data for decompression.
         */
        public void Append(byte[] data, int offset, int length)
        {
            // For performance, we collect up to 65536 bytes in the buffer and only then
            // decompress them, which minimizes the number of calls to the decompressor.
            if ((bufferedCount + length) >= buffer.Length)
            {
                // Reaching 65536 decompresses everything buffered together with the new data in
                // one call, so the buffer never holds more than 65535 bytes. Smaller inputs are
                // only copied in.
                byte[] combined = new byte[bufferedCount + length];
                ArrayUtil.m(buffer, 0, combined, 0, bufferedCount);
                ArrayUtil.m(data, offset, combined, bufferedCount, length);
                Decompress(combined, 0, combined.Length, false);
                bufferedCount = 0;
            }
            else
            {
                // There is room in the buffer, add the data and return
                ArrayUtil.m(data, offset, buffer, bufferedCount, length);
                bufferedCount += length;
            }
        }

        /// <summary>
        /// Holds back one output chunk so the last chunk can carry the final flag. Outputs of
        /// 65536, 65536 and 3000 bytes emit the first two as non-final and the 3000 as final. If
        /// nothing comes out, a final call still emits an empty final chunk and a non-final call
        /// emits nothing.
        /// </summary>
        private void Decompress(byte[] data, int offset, int length, bool final)
        {
            decompressor.X(data, offset, length);
            int read = 0;
            byte[] output = new byte[65536];
            byte[] held = null;
            int heldLength = 0;
            while ((read = decompressor.e(output, 0, output.Length)) > 0)
            {
                if (held != null)
                    Emit(held, heldLength, false);
                held = output;
                heldLength = read;
                // A fresh array is needed because the held one has not been emitted yet.
                output = new byte[65536];
            }
            if (held != null || final)
                Emit(held ?? output, heldLength, final);
        }

        private void Emit(byte[] output, int length, bool final)
        {
            if (writeDirect)
                sink.PP(output, 0, length, final);
            else
                sink.PK(output, 0, length, final);
        }

        /// <summary>
        /// Flushes data the boundary scanner kept, then the batch buffer with the final flag, or an
        /// empty final chunk when the buffer is empty. If cms.E is still false after all input, the
        /// message is reported as incomplete with code 447 and decompressor.G() is not reached.
        /// </summary>
        public void Finish()
        {
            byte[] rest = boundaryScanner.X();
            if (rest != null)
                Write(rest, 0, rest.Length);
            if (bufferedCount > 0 )
                Decompress(buffer, 0, bufferedCount, true);
            else
                Emit(new byte[0], 0, true);

            if (!cms.E)
                throw new DecodingException(447, "No more data.");
            decompressor.G();
        }
    }
}
