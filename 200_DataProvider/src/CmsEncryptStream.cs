/*
 * Produces a CMS enveloped message as a stream, or an authenticated-enveloped one for the AES-GCM
 * identifiers. The constructor wraps one random content key for each recipient certificate, using
 * an RSA or elliptic-curve public key. It then builds and encodes the envelope structure and
 * splits the encoding into a header and a trailer. Reads drive a state machine in FillBuffer: it
 * emits the header, then the prefix and source bytes encrypted in chunks, each wrapped as an octet
 * string, and then the trailer. For GCM the tag bytes are only available after the final block, so
 * they are patched into a placeholder in the trailer just before it is emitted.
 */
using DataProvider;
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
    internal sealed class CmsEncryptStream: StreamWrapper
    {
        /// <summary>
        /// Encryptor built at the end of the constructor; FillBuffer feeds it every plaintext byte,
        /// with the held-back tail going to the final-block call.
        /// </summary>
        private ICryptoTransform transform = null;
        private Logger logger = null;
        private StreamWrapper source = null;
        private byte[] outputBuffer = null;
        /// <summary>
        /// Plaintext carried between chunks: first the prefix, then the held-back tail that must go
        /// to TransformFinalBlock.
        /// </summary>
        private byte[] pendingBytes = new byte[0];
        private int outputPosition = 0;
        private int outputLength = 0;
        /// <summary>
        /// Bytes of the encoded envelope before and after the split offset returned by the encoder;
        /// the ciphertext chunks are emitted between them.
        /// </summary>
        private byte[] header = null;
        private byte[] trailer = null;
        /// <summary>
        /// 0 emits the header, 1 encrypts the source, 2 emits the trailer and 3 means finished;
        /// FillBuffer only moves forward through these.
        /// </summary>
        private int state = 0;
        private String prefix = "";
        private bool isGcm = false;

        internal CmsEncryptStream(StreamWrapper source, String prefix, ItemList certificates, int certificateCount, String algorithmOid, int keySize, bool useOaep, String oaepHash, String mgfHash, String oaepParams, int recipientIdType, Logger logger)
        {
            this.source = source;
            this.prefix = prefix;
            this.logger = logger;
            // Three AES-GCM identifiers switch the output to the authenticated form, with a
            // 12-byte IV and 16 recorded as the tag length.
            this.isGcm = algorithmOid == "2.16.840.1.101.3.4.1.6" || algorithmOid == "2.16.840.1.101.3.4.1.26" || algorithmOid == "2.16.840.1.101.3.4.1.46";
            SignerInfo2[] certInfos = new SignerInfo2[certificateCount];
            BerNode[] publicKeys = new BerNode[certificateCount];
            for (int index = 0; index < certificateCount; index++)
            {
                if (certificates[index] == null)
                {
                    // Each of the first certificateCount entries must be present; the number in
                    // error 10202 counts from 1, so the first entry is reported as certificate 1.
                    throw new CryptoException(10202, "Certificate " + (index + 1) + " was null.");
                }
                certInfos[index] = new SignerInfo2();
                certInfos[index].F(((Certificate) certificates[index]).RW());
                String keyAlgorithm = certInfos[index].SignerInfoSequence.hiv.P.S.fsl;
                // Certificates whose key algorithm is DSA are rejected with 10199 before any key
                // material is generated.
                if (StringHelper.sj(keyAlgorithm, "1.2.840.10040.4.1"))
                {
                    throw new CryptoException(10199, "The encryption certificate is a DSA certificate and cannot be used for encryption. Please specify an RSA certificate.");
                }
                publicKeys[index] = certInfos[index].SignerInfoSequence.hiv.his;
            }
            // The IV length follows the cipher: 16 bytes for identifiers under the AES arc, 8
            // bytes otherwise, and 12 bytes for GCM.
            byte[] iv = new byte[algorithmOid.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal) ? 16 : 8];
            if (this.isGcm)
            {
                iv = new byte[12];
            }
            byte[][] encryptedKeys = new byte[certificateCount][];
            // Fixed-key ciphers override the caller's keySize: 192 bits for the 3DES identifier,
            // 64 for DES and 128 for RC4; every other algorithm keeps the value passed in.
            if (algorithmOid.Equals("1.2.840.113549.3.7"))
            {
                keySize = 192;
            }
            else
            {
                if (algorithmOid.Equals("1.3.14.3.2.7"))
                {
                    keySize = 64;
                }
                else
                {
                    if (algorithmOid.Equals("1.2.840.113549.3.4"))
                    {
                        keySize = 128;
                    }
                }
            }
            // The key must be whole bytes, e.g. a keySize of 256 gives a 32-byte content key,
            // while 100 fails with 10194.
            if (keySize % 8 != 0)
            {
                throw new CryptoException(10194, "Illegal encryption key size.");
            }
            byte[] contentKey = new byte[keySize / 8];
            RandomBytesSource random = new RandomBytesSource();
            random.FillRandomBytes(iv);
            random.FillRandomBytes(contentKey);
            // Default OAEP label, replaced only when OAEP is on and oaepParams is non-empty.
            byte[] oaepLabel = ByteConstants.DefaultKey;
            for (int index = 0; index < certificateCount; index++)
            {
                Object keyParams = null;
                // EC recipients get a key blob built from the parameter identifier of the
                // certificate's key algorithm and the public key bytes; all other recipients are
                // read as an RSA modulus and exponent.
                if (CertificateChainValidator2.qF(certInfos[index].SignerInfoSequence.hiv).Equals("IdEcPublicKey"))
                {
                    EccKeyBlob eccKey = new EccKeyBlob();
                    eccKey.A(((ObjectIdentifier) certInfos[index].SignerInfoSequence.hiv.P.I).fsl);
                    eccKey.F(publicKeys[index].fsj);
                    keyParams = eccKey;
                }
                else
                {
                    keyParams = new System.Security.Cryptography.RSAParameters
                    {
                        Modulus = ((RsaPublicKeySequence) publicKeys[index]).ModulusField.fsj, Exponent = ((RsaPublicKeySequence) publicKeys[index]).ExponentField.fsj
                    };
                }
                try
                {
                    if (useOaep && !StringHelper.yC(oaepParams))
                    {
                        Log(logger, 2, "OAEPParams: " + oaepParams, "ENCRYPT");
                        oaepLabel = StringHelper.T(8, StringHelper.rZ(oaepParams));
                    }
                    // An empty OAEP hash falls back to sha1 and an empty MGF hash falls back to
                    // the OAEP hash; both values are reused when the OAEP parameters are written
                    // below, so the encoded parameters match the ones used here.
                    if (StringHelper.yC(oaepHash))
                    {
                        oaepHash = "sha1";
                    }
                    if (StringHelper.yC(mgfHash))
                    {
                        mgfHash = oaepHash;
                    }
                    // Every recipient wraps the same content key, so any one recipient's key pair
                    // can recover it.
                    encryptedKeys[index] = CipherFactory.U(keyParams, contentKey, useOaep, oaepLabel, oaepHash, mgfHash);
                }
                catch (System.Security.Cryptography.CryptographicException cf)
                {
                    // Key-wrapping failures surface as error 10220, with the original exception
                    // kept.
                    throw new CryptoException(cf, 10220, "Unable to encrypt data");
                }
            }
            ContentInfoDecoder contentInfo = new ContentInfoDecoder();
            // GCM uses the authenticated-enveloped content type and an envelope type that has the
            // attribute and tag fields set below; all other algorithms use plain enveloped data.
            contentInfo.ContentTypeField.fsl = this.isGcm ? "1.2.840.113549.1.9.16.1.23" : "1.2.840.113549.1.7.3";
            SignedDataBody envelope = this.isGcm ? new ExtendedSignedDataBody() : new SignedDataBody();
            envelope.DigestAlgorithmsField.I = 0;
            for (int index = 0; index < certificateCount; index++)
            {
                Log(logger, 1, "Encrypting with certificate: \"" + CertificateChainValidator2.NormalizeDn(((Certificate) certificates[index]).XW()) + "\"", "ENCRYPT");
                SignedDataFields recipient = new SignedDataFields();
                recipient.CrlsField.fsj = encryptedKeys[index];
                // A recipientIdType of 0 gives a version 0 recipient whose identifying fields are
                // copied from the parsed certificate; any other value gives version 2 with a value
                // taken from the certificate object.
                bool useIssuerSerial = recipientIdType == 0;
                if (useIssuerSerial)
                {
                    recipient.VersionField.I = 0;
                    recipient.DigestAlgorithmsField.s = certInfos[index].SignerInfoSequence.c;
                    recipient.DigestAlgorithmsField.s.U = certInfos[index].SignerInfoSequence.c.U;
                    recipient.DigestAlgorithmsField.a = certInfos[index].SignerInfoSequence.hit;
                    recipient.DigestAlgorithmsField.a.m = certInfos[index].SignerInfoSequence.hit.fsj;
                }
                else
                {
                    recipient.VersionField.I = 2;
                    recipient.ContentInfoField.fsj = ((Certificate) certificates[index]).Ro();
                }
                // The key-transport identifier is OAEP when useOaep is set and plain RSA
                // encryption otherwise.
                recipient.CertificatesField.S.fsl = useOaep ? "1.2.840.113549.1.1.7" : "1.2.840.113549.1.1.1";
                recipient.CertificatesField.I = new CertificateSet();
                if (useOaep)
                {
                    // The OAEP parameters record the hash, the mask-generation hash and the label,
                    // so the padding used when wrapping is described in the message.
                    OaepParameters oaepParameters = new OaepParameters();
                    oaepParameters.J = new AlgorithmIdentifier();
                    oaepParameters.J.S.fsl = DigestHelper.C(oaepHash);
                    oaepParameters.d = new RsaPssParameters();
                    if (StringHelper.yC(mgfHash))
                    {
                        mgfHash = oaepHash;
                    }
                    oaepParameters.d.MaskGenerationAlgorithm.S.fsl = DigestHelper.C(mgfHash);
                    oaepParameters.v = new AlgorithmIdentifier();
                    oaepParameters.v.S.fsl = "1.2.840.113549.1.1.9";
                    BerPrimitive label = new BerPrimitive();
                    label.fsj = oaepLabel;
                    oaepParameters.v.I = label;
                    recipient.CertificatesField.I = oaepParameters;
                }
                envelope.EncapsulatedContentField.E(recipient);
            }
            // The inner content type is always plain data, and the content algorithm identifier
            // carries the OID passed in.
            envelope.SignedContentField.G.fsl = "1.2.840.113549.1.7.1";
            envelope.SignedContentField.i.S.fsl = algorithmOid;
            BerNode parameters = null;
            // Parameters depend on the cipher: RC2 gets the IV plus the key size, GCM gets the
            // 12-byte nonce with 16 as the tag length, and the rest get the IV as a bare octet
            // string.
            if (algorithmOid.Equals("1.2.840.113549.3.2"))
            {
                parameters = new ParameterSizeInfo();
                ((ParameterSizeInfo) parameters).B.fsj = iv;
                ((ParameterSizeInfo) parameters).U(keySize);
            }
            else
            {
                if (this.isGcm)
                {
                    parameters = new GcmAlgorithmParams();
                    ((GcmAlgorithmParams) parameters).R.fsj = iv;
                    ((GcmAlgorithmParams) parameters).X.I = 16;
                }
                else
                {
                    parameters = new BerPrimitive(iv);
                }
            }
            // For RC4 the IV-based parameters are not attached; the existing parameter field is
            // adjusted instead.
            if (algorithmOid.Equals("1.2.840.113549.3.4"))
            {
                envelope.SignedContentField.i.I.U(false);
            }
            else
            {
                envelope.SignedContentField.i.I = parameters;
            }
            // GCM messages carry content-type and signing-time attributes, which are also encoded
            // below as the AAD, and a 16-byte zero field that reserves room for the tag.
            if (this.isGcm)
            {
                ExtendedSignedDataBody authEnveloped = (ExtendedSignedDataBody)envelope;
                authEnveloped.SignedAttributesField.U(true);
                Attribute3 contentTypeAttribute = new Attribute3();
                contentTypeAttribute.V.fsl = "1.2.840.113549.1.9.3";
                ObjectIdentifier contentType = new ObjectIdentifier();
                contentType.fsl = "1.2.840.113549.1.7.1";
                contentTypeAttribute.t.E(contentType);
                authEnveloped.SignedAttributesField.E(contentTypeAttribute);
                Attribute3 signingTimeAttribute = new Attribute3();
                signingTimeAttribute.V.fsl = "1.2.840.113549.1.9.5";
                SigningTime signingTime = new SigningTime();
                signingTime.v();
                signingTimeAttribute.t.E(signingTime);
                authEnveloped.SignedAttributesField.E(signingTimeAttribute);
                // This zero field is later found in the trailer by searching for the bytes 04 10
                // followed by sixteen zeros, and is overwritten in place.
                authEnveloped.SignerAttributesField.fsj = new byte[16];
            }
            contentInfo.ContentField.k = envelope;
            CmsDecryptor.LogRecipients(logger, envelope, "ENCRYPT");
            EncodedBlob encoded = contentInfo.E();
            // Splitting the encoding here lets the ciphertext be streamed between the header and
            // the trailer.
            header = StringHelper.yV(encoded.I, 0, encoded.p);
            trailer = StringHelper.yV(encoded.I, encoded.p, encoded.I.Length - encoded.p);
            System.Security.Cryptography.SymmetricAlgorithm cipher = null;
            try
            {
                // Each supported identifier maps to one cipher name; an identifier that matches
                // none of them and is not GCM fails with 10194.
                if (algorithmOid.Equals("1.2.840.113549.3.7"))
                {
                    cipher = CipherFactory.r("3des");
                }
                else
                {
                    if (algorithmOid.Equals("1.2.840.113549.3.2"))
                    {
                        cipher = CipherFactory.r("rc2");
                    }
                    else
                    {
                        if (algorithmOid.Equals("1.3.14.3.2.7"))
                        {
                            cipher = CipherFactory.r("des");
                        }
                        else
                        {
                            if (algorithmOid.Equals("1.2.840.113549.3.4"))
                            {
                                cipher = CipherFactory.r("rc4");
                            }
                            else
                            {
                                if (algorithmOid.Equals("2.16.840.1.101.3.4.1.2") || algorithmOid.Equals("2.16.840.1.101.3.4.1.22") || algorithmOid.Equals("2.16.840.1.101.3.4.1.42"))
                                {
                                    cipher = CipherFactory.r("aes");
                                }
                                else
                                {
                                    if (this.isGcm)
                                    {
                                        cipher = CipherFactory.r("aes-gcm");
                                    }
                                    else
                                    {
                                        throw new CryptoException(10194, "Unsupported encryption algorithm \"" + algorithmOid + "\".");
                                    }
                                }
                            }
                        }
                    }
                }
                Log(logger, 1, "Using encryption algorithm: \"" + AlgorithmTable.GetName(algorithmOid) + "\"", "ENCRYPT");
                if (this.isGcm)
                {
                    // The attributes encode with the implicit context tag 161 (0xA1); swapping it
                    // for the SET tag 49 (0x31) gives the encoding used as additional
                    // authenticated data.
                    byte[] aad = ((ExtendedSignedDataBody) envelope).SignedAttributesField.r();
                    if (aad[0] == 161)
                    {
                        aad[0] = 49;
                    }
                    // GCM runs with no padding and is given the key, the nonce and the attribute
                    // AAD.
                    CipherFactory.o(cipher, PaddingMode.None);
                    ((ExtendedSymmetric) cipher).g(128);
                    this.transform = ((ExtendedSymmetric) cipher).K(contentKey, iv, aad);
                }
                else
                {
                    // The other ciphers use PKCS7 padding, so the last input has to go through
                    // TransformFinalBlock; FillBuffer holds input back for that call.
                    CipherFactory.o(cipher, PaddingMode.PKCS7);
                    this.transform = cipher.CreateEncryptor(contentKey, iv);
                }
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // Cipher setup failures are reported as 10220, without the inner exception.
                throw new CryptoException(10220, "Unable to encrypt data");
            }
        }

        public override int ReadNextByte()
        {
            int result;
            if (outputPosition >= outputLength)
            {
                this.FillBuffer();
                // An empty refill marks the end of the message and yields -1.
                if (outputLength <= 0)
                {
                    result = (-1);
                }
                else
                {
                    byte[] data = outputBuffer;
                    int current;
                    outputPosition =  (current = outputPosition) + 1;
                    // Bytes taken from a byte array are already in 0..255, so no mask is needed.
                    result = data[current];
                }
            }
            else
            {
                byte[] data = outputBuffer;
                int current;
                outputPosition =  (current = outputPosition) + 1;
                result = data[current];
            }
            return result;
        }

        public override int ReadBuffer(byte[] target)
        {
            int read = ReadInto(target, 0, target.Length);
            return read;
        }

        public override int ReadInto(byte[] target, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                if (outputPosition >= outputLength)
                {
                    this.FillBuffer();
                }
                // At the end this returns the bytes copied so far, which is 0 rather than -1 when
                // nothing was left.
                if (outputLength <= 0)
                {
                    break;
                }
                int chunk = System.Math.Min(count - read, outputLength - outputPosition);
                IoUtil.CopyRange(outputBuffer, outputPosition, target, offset + read, chunk);
                read += chunk;
                outputPosition += chunk;
            }
            int result = read;
            return result;
        }

        public override int RemainingLength()
        {
            // Sums the unconsumed output and what the source reports; octet-string headers for
            // later chunks and the trailer are not counted.
            int remaining = outputLength - outputPosition + source.RemainingLength();
            int result = remaining > 0 ? remaining : 0;
            return result;
        }

        public override void CloseStream()
        {
            source.CloseStream();
        }

        private void FillBuffer()
        {
            outputLength = outputPosition = 0;
            switch (state)
            {
            case 0:
                // State 0 hands out the header and loads the prefix as the first plaintext, so the
                // prefix is encrypted ahead of the source bytes.
                outputBuffer = StringHelper.q(header);
                outputLength = outputBuffer.Length;
                state = 1;
                if (prefix.Length > 0)
                {
                    pendingBytes = StringHelper.rZ(prefix);
                }
                break;

            case 1:
                // Pending bytes go first, and the source fills the rest of the 65536-byte chunk.
                byte[] chunk = new byte[65536];
                IoUtil.CopyRange(pendingBytes, 0, chunk, 0, pendingBytes.Length);
                outputLength = source.ReadInto(chunk, pendingBytes.Length, chunk.Length - pendingBytes.Length);
                if (outputLength > 0)
                {
                    outputLength += pendingBytes.Length;
                    // Holds back the trailing partial block, or a whole block when the data is
                    // aligned, for TransformFinalBlock: with 16-byte blocks, 100 bytes emit 96 and
                    // hold 4, while 96 bytes emit 80 and hold 16.
                    int remainder = outputLength % transform.InputBlockSize;
                    int held = remainder == 0 ? transform.InputBlockSize : remainder;
                    outputLength -= held;
                    pendingBytes = StringHelper.yV(chunk, outputLength, held);
                    // If everything was held back, nothing is emitted this round, so the next
                    // chunk is read at once.
                    if (outputLength == 0)
                    {
                        FillBuffer();
                        break;
                    }
                    byte[] encrypted = new byte[outputLength];
                    try
                    {
                        outputLength = transform.TransformBlock(chunk, 0, outputLength, encrypted, 0);
                    }
                    catch (System.Exception ex)
                    {
                        throw new SmimeException(10220, "Unknown crypto error: " + CryptoException.A(ex));
                    }
                    // The six extra bytes fit the largest header WriteOctetStringHeader writes:
                    // the tag, a length-of-length byte and four length bytes.
                    outputBuffer = new byte[outputLength + 6];
                    int headerLength = WriteOctetStringHeader(outputBuffer, outputLength);
                    IoUtil.CopyRange(encrypted, 0, outputBuffer, headerLength, outputLength);
                    outputLength += headerLength;
                }
                else
                {
                    try
                    {
                        // When the source is exhausted, the held-back bytes (possibly none) go
                        // through TransformFinalBlock, and the result is wrapped like the other
                        // chunks.
                        byte[] encrypted = transform.TransformFinalBlock(pendingBytes, 0, pendingBytes.Length);
                        outputBuffer = new byte[encrypted.Length + 6];
                        int headerLength = WriteOctetStringHeader(outputBuffer, encrypted.Length);
                        IoUtil.CopyRange(encrypted, 0, outputBuffer, headerLength, encrypted.Length);
                        outputLength = headerLength + encrypted.Length;
                        state = 2;
                    }
                    catch (System.Exception)
                    {
                        // Any failure while finishing is reported as 10192.
                        throw new SmimeException(10192, "Could not decode message.");
                    }
                }
                break;

            case 2:
                // Only a transform that is also IEncryptor has bytes to patch in: the bytes
                // returned by Za() are copied two bytes past the first 04 10 run of zeros in the
                // trailer, over the sixteen placeholder zeros.
                if (transform is IEncryptor)
                {
                    byte[] tag = ((IEncryptor)transform).Za();
                    byte[] placeholder = new byte[18];
                    placeholder[0] = 4;
                    placeholder[1] = 16;
                    int tagOffset = ByteBuffer.IndexOf(trailer, placeholder);
                    IoUtil.CopyRange(tag, 0, trailer, tagOffset + 2, tag.Length);
                }
                outputBuffer = StringHelper.q(trailer);
                outputLength = outputBuffer.Length;
                state = 3;
                // After state 3, FillBuffer leaves outputLength at 0, so every later read reports
                // the end.
                Log(logger, 1, "Encryption complete", "INFO");
                break;

            case 3:
                break;

            }
        }

        /// <summary>
        /// Writes an octet-string tag and length and returns how many bytes that took: 100 gives 04
        /// 64 and returns 2, while 300 (0x012C) needs two length bytes, so it writes 04 82 01 2C
        /// and returns 4.
        /// </summary>
        private static int WriteOctetStringHeader(byte[] buffer, int length)
        {
            int position = 0;
            buffer[position++] = 4;
            if (length >= 128)
            {
                int byteCount = 0;
                for (int j = 0; j < 4; j++)
                {
                    if ((length >> (8 * j)) != 0)
                    {
                        byteCount = j + 1;
                    }
                }
                buffer[position++] = (byte) (byteCount | 128);
                for (int n = byteCount; n > 0; n--)
                {
                    buffer[position++] = (byte) ((length >> ((8 * (n - 1))) % 256) & 255);
                }
            }
            else
            {
                buffer[position++] = (byte) length;
            }
            return position;
        }

        private static void Log(Logger log, int level, String message, String category)
        {
            // Writes only when a logger is set, its bVZ() level is at least the message level, and
            // bVS() is true.
            if (log != null && log.bVZ() >= level && log.bVS())
            {
                log.hN(level, message, category);
            }
        }
    }
}
