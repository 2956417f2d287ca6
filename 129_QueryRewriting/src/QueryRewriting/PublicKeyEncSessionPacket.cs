using System;
using QueryRewriting;
using System.Security.Cryptography;

namespace QueryRewriting
{
/**
 * <p>Encapsulates two types of Public-Key Encrypted Session Key packets. One is defined
 * in RFC 1991, which specify an RSA encrypted session key object. The other is defined
 * in RFC 2440 and its successors, which represent an RSA, ElGamal or ECDH encrypted session key.</p>
 */
internal sealed class PublicKeyEncSessionPacket
    : PacketBase
{
    private int     version; // version number
    private int     publicKeyAlgorithm; // public-key algorithm id
    private byte    symmetricAlgorithm; // symmetric-key algorithm id

    private ByteBuffer     keyId               = new ByteBuffer(); // KeyID eight bytes
    private ByteBuffer     firstValue          = new ByteBuffer(); // Encrypted session key or first encrypted MPI
    private ByteBuffer     secondValue         = new ByteBuffer(); // Second encrypted value (for ElGamal and ECDH)
    private SymmetricCipher     sessionKey     = new SymmetricCipher(); // session key

    /**
     * <p>Default Constructor. Create a new <code>PublicKeyEncSessionPacket</code> object.</p>
    */
    public PublicKeyEncSessionPacket()
    {
        this.SetTag(1);
        version = 3;
        publicKeyAlgorithm = EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA;
        symmetricAlgorithm = 3;
    }

    /**
     * <p>Gets the packet version number.</p>
     * @return <code>int</code>
    */
    public int GetVersion()
    {
        base.EnsureParsed();
        return version;
    }

    /**
     * <p>Gets the 8-byte key ID of the corresponding public key.</p>
     * @return <code>byte[]</code>
    */
    public byte[] GetKeyId()
    {
        base.EnsureParsed();
        return keyId.GetBytes();
    }

    /**
     * <p>Sets the Key identifer.</p>
     * @param bytes a byte array containing 8-byte Key identifer.
     * @param length the number of bytes of the key identifer.
    */
    public void SetKeyId(byte[] bytes, int length)
    {
        if (!keyId.Matches(bytes, length))
        {
            keyId.SetBytes(bytes, length);
            base.MarkModified();
        }
    }

    /**
     * <p>Gets the public-key algorithm ID.</p>
     * @return <code>int</code>
    */
    public int GetPublicKeyAlgorithm()
    {
        base.EnsureParsed();
        return publicKeyAlgorithm;
    }

    /**
     * <p>Sets the public-key algorithm ID.</p>
     * @param  <code>int</code>
    */
    public void SetPublicKeyAlgorithm(int algorithm)
    {
        if (publicKeyAlgorithm != algorithm)
        {
            publicKeyAlgorithm = algorithm;
            base.MarkModified();
        }
    }

    /**
     * <p>Gets the encrypted session key, or the first encrypted value, based on the
     * public-key algorithm used in encryption.</p>
     * @return <code>byte[]</code>
    */
    public byte[] GetFirstValue()
    {
        base.EnsureParsed();
        return firstValue.GetBytes();
    }

    /**
     * <p>Gets the length of the encrypted session key.</p>
     * @return <code>int</code>
    */
    public int GetFirstValueLength()
    {
        base.EnsureParsed();
        return firstValue.GetLength();
    }

    /**
     * <p>Sets the encrypted session key and its length.</p>
     * @param bytes a byte array containing the encrypted session key.
     * @param length the number of bytes of the encrypted session key.
    */
    public void SetFirstValue(byte[] bytes, int length)
    {
        firstValue.SetBytes(bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the second encrypted value (ElGamal MPI or ECDH wrapped key).</p>
     * @return <code>byte[]</code>
    */
    public byte[] GetSecondValue()
    {
        base.EnsureParsed();
        return secondValue.GetBytes();
    }

    /**
     * <p>Gets the length of the second encrypted value.</p>
     * @return <code>int</code>
    */
    public int GetSecondValueLength()
    {
        base.EnsureParsed();
        return secondValue.GetLength();
    }

    /**
     * <p>Sets the second encrypted value and its length.</p>
     * @param bytes a byte array containing the second encrypted value.
     * @param length the number of bytes of the second encrypted value.
    */
    public void SetSecondValue(byte[] bytes, int length)
    {
        secondValue.SetBytes(bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the symmetric algorithm ID.</p>
     * @return <code>byte</code>
    */
    public byte GetSymmetricAlgorithm()
    {
        // Unlike most getters, this does not call EnsureParsed, because the symmetric algorithm is
        // not part of the packet body and is only set by decryption or by the caller.
        return symmetricAlgorithm;
    }

    /**
     * <p>Sets the symmetric algorithm ID.</p>
     * @param  <code>byte</code>
    */
    public void SetSymmetricAlgorithm(byte algorithm)
    {
        if (symmetricAlgorithm != algorithm)
        {
            symmetricAlgorithm = algorithm;
            base.MarkModified();
        }
    }

    /**
     * <p>Gets the session key associated with this public-key encrypted session packet.</p>
     * @return <code>byte[]</code>
    */
    public byte[] GetSessionKey()
    {
        return sessionKey.GetBytes();
    }

    /**
     * <p>Gets the length of the session key associated with this public-key encrypted session packet.</p>
     * @return <code>int</code>
    */
    public int GetSessionKeyLength()
    {
        return sessionKey.GetLength();
    }

    /**
     * <p>Sets the session key with this pulic-key encrypted session packet.</p>
     * @param bytes a byte array containing the session key.
     * @param length the number of bytes of the session key.
    */
    public void SetSessionKey(byte[] bytes, int length)
    {
        if (!sessionKey.Matches(bytes, length))
        {
            sessionKey.SetBytes(bytes, length);
            base.MarkModified();
        }
    }

    /**
     * <p>Decrypts the encrypted session key in this packet using the private key
     * specified by a private key object.</p>
     * <p>Note: key-id, public-key algorithm and version must already be set to the
     * correct values before calling this method.</p>
     * @param key Could be one of followings :<br>
     * <code>RSAParameters</code><br>
     * <code>ElGamalParameters</code><br>
     * <code>EcSecretKey</code>
     * @param derivationData a <code>ByteBuffer</code> passed to the ECDH key derivation (ECDH only).
     * @param kdfParameters a <code>ByteBuffer</code> holding the KDF parameters (ECDH only).
     * @exception PgpException
    */
    public void DecryptSessionKey(object key, ByteBuffer derivationData, ByteBuffer kdfParameters)
    {
        ByteBuffer decrypted = new ByteBuffer();

        // Only ElGamal, the RSA family and ECDH are handled; every other algorithm ID is rejected
        // after the if chain.
        if (this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal)
        {
            // ElGamal is refused whenever FIPS is required or FIPS mode is on, before the key type
            // is even checked.
            if ((PgpUtil.IsFipsRequired()) || (FipsMode.Enabled))
                throw new PgpException (109, "ElGamal is not a FIPS compliant algorithm.");

            if (!(key is ElGamalParameters))
                throw new PgpException(508, "Mismatch key and algorithm.");

            ElGamalParameters elGamalKey = (ElGamalParameters)key;
            ElGamalEngine elGamal = (ElGamalEngine) DigestFactory.Create("ElGamal");
            elGamal.Init(elGamalKey);
            decrypted.SetBytes (elGamal.Decrypt(this.GetFirstValue(), this.GetSecondValue()));
        }
        else if (PgpUtil.IsRsaAlgorithm(this.GetPublicKeyAlgorithm()))
        {
            if (!(key is System.Security.Cryptography.RSAParameters))
                throw new PgpException(508, "Mismatch key and algorithm.");

            System.Security.Cryptography.RSAParameters rsaKey = (System.Security.Cryptography.RSAParameters)key;
            RsaCipher rsa = new  RsaCipher();
            rsa.ImportParameters(rsaKey);
            decrypted.SetBytes (rsa.Decrypt(this.GetFirstValue()));
        }
        else if (this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
        {
            if (!(key is EcSecretKey))
                throw new PgpException(508, "Mismatch key and algorithm.");

            EcSecretKey ecKey = (EcSecretKey)key;
            EcSecretKey ecdh = new EcSecretKey();
            ecdh.CurveId = ecKey.CurveId;

            // X25519 keys carry a raw encoded point, while other curves are given as a full point,
            // so the ephemeral public value is decoded differently.
            if (ecdh.IsX25519())
            {
                ecdh.RawKey = PgpUtil.DecodeCurvePoint (this.GetFirstValue());
            }
            else
            {
                ecdh.SetPoint(this.GetFirstValue());
            }

            // On decryption the parsed ephemeral key takes the public-key role and the caller's
            // key supplies the private part, the reverse of the order used in EncryptSessionKey.
            // The leading length byte of the second value is not part of the wrapped key.
            byte[] wrappedKey = new byte[Math.Max(this.GetSecondValueLength() - 1, 0)];
            if (wrappedKey.Length > 0)
            {
                Array.Copy(this.GetSecondValue(), 1, wrappedKey, 0, wrappedKey.Length);
            }
            WrapOrUnwrapKey(decrypted, false, wrappedKey, ecKey, ecdh, derivationData, kdfParameters);
        }
        else
        {
            throw new PgpException(508, "Unsupported asymmetric algorithm.");
        }

        // Decrypted data must hold one algorithm byte, the key and a two-byte checksum, so
        // anything shorter than 3 bytes cannot carry a key.
        if (decrypted.GetLength() < 3)
            throw new PgpException(508, "Invalid session key data.");

        // The first decrypted byte is the symmetric algorithm ID; it is stored before the checksum
        // is verified, so a failed check still leaves this field overwritten.
        symmetricAlgorithm = decrypted.GetBytes()[0];

        SymmetricCipher storedChecksum = new SymmetricCipher();
        SymmetricCipher keyData = new SymmetricCipher();
        ByteBuffer chksum = new ByteBuffer ();

        // The last two bytes are the stored checksum; for a 16-byte key the buffer is 19 bytes,
        // the checksum sits at offsets 17 and 18, and the key at offsets 1 to 16.
        storedChecksum.SetBytes (decrypted.GetBytesFrom(decrypted.GetLength() - 2), 2);
        keyData.SetBytes (decrypted.GetBytesFrom(1), decrypted.GetLength() - 3);

        // calc the checksum
        PgpUtil.AppendChecksum (keyData.GetBytes(), keyData.GetLength(), chksum);
        // The checksum is recomputed over the key bytes only, without the algorithm byte, and must
        // equal the two stored bytes exactly.
        if (!chksum.Matches (storedChecksum.GetBytes(), storedChecksum.GetLength()))
            throw new PgpException (130, "Invalid public key session key.");

        // The session key is replaced only after the checksum passes, so a failed decryption
        // leaves the previous key in place.
        sessionKey.CopyFrom (keyData);
    }

    /**
     * <p>Encrypts and packs this packet using a public key object.</p>
     * @param key Could be one of followings :<br>
     * <code>RSAParameters</code><br>
     * <code>ElGamalParameters</code><br>
     * <code>EcSecretKey</code>
     * @param derivationData a <code>ByteBuffer</code> passed to the ECDH key derivation (ECDH only).
     * @param kdfParameters a <code>ByteBuffer</code> holding the KDF parameters (ECDH only).
     * */
    public void EncryptSessionKey(object key, ByteBuffer derivationData, ByteBuffer kdfParameters)
    {
        ByteBuffer plain = new ByteBuffer();
        // The plaintext layout is algorithm byte, key bytes, then the two-byte checksum of the key
        // alone, which mirrors what DecryptSessionKey splits apart.
        plain.AppendByte (this.GetSymmetricAlgorithm());
        plain.Append (sessionKey.GetBytes(), sessionKey.GetLength());
        PgpUtil.AppendChecksum (sessionKey.GetBytes(), sessionKey.GetLength(), plain);

        if (this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal)
        {
            if ((PgpUtil.IsFipsRequired()) || (FipsMode.Enabled))
                throw new PgpException (109, "ElGamal is not a FIPS compliant algorithm.");

            if (!(key is ElGamalParameters))
                throw new PgpException(508, "Mismatch key and algorithm.");

            ElGamalParameters elGamalKey = (ElGamalParameters)key;
            ElGamalEngine elGamal = (ElGamalEngine) DigestFactory.Create("ElGamal");
            elGamal.Init(elGamalKey);

            byte[][] encr = elGamal.Encrypt(plain.GetBytes());

            this.SetFirstValue (encr[0], encr[0].Length);
            SetSecondValue (encr[1], encr[1].Length);
        }
        else if (PgpUtil.IsRsaAlgorithm(this.GetPublicKeyAlgorithm()))
        {
            if (!(key is System.Security.Cryptography.RSAParameters))
                throw new PgpException(508, "Mismatch key and algorithm.");

            System.Security.Cryptography.RSAParameters rsaKey = (System.Security.Cryptography.RSAParameters)key;
            RsaCipher rsa = new  RsaCipher();
            rsa.ImportParameters (rsaKey);

            ByteBuffer encr = new ByteBuffer();
            encr.SetBytes (rsa.Encrypt(plain.GetBytes()));

            this.SetFirstValue (encr.GetBytes(), encr.GetLength());
            // RSA carries a single MPI, so any earlier second value is cleared.
            SetSecondValue (LineEnding.EmptyBytes, 0);
        }
        else if (this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
        {
            if (!(key is EcSecretKey))
                throw new PgpException(508, "Mismatch key and algorithm.");

            EcSecretKey ecKey = (EcSecretKey)key;
            ByteBuffer encr = new ByteBuffer ();

            // A fresh ephemeral key on the recipient's curve is created for each encryption; its
            // public point becomes the first value.
            EcSecretKey ecdh = RsaCipher.CreateEphemeralKey (ecKey.CurveId);
            WrapOrUnwrapKey(encr, true, plain.GetBytes(), ecdh, ecKey, derivationData, kdfParameters);

            byte[] encrBuf;

            if (ecdh.IsX25519())
            {
                encrBuf = PgpUtil.EncodeCurvePoint (ecdh.RawKey);
            }
            else
            {
                encrBuf = ecdh.GetPoint(false);
            }
            this.SetFirstValue (encrBuf, encrBuf.Length);

            // The plain buffer is reused here: the second value is a one-byte length followed by
            // the wrapped key, which ReadBody reads back with ReadInt(1).
            plain.Clear();
            PacketBase.WriteInt (plain, encr.GetLength(), 1);
            plain.Append (encr.GetBytes(), encr.GetLength());

            SetSecondValue (plain.GetBytes(), plain.GetLength());
        }
        else
        {
            throw new PgpException(508, "Unsupported asymmetric algorithm.");
        }
    }

    /**
     * <p>This method packs the encryted session key into an OpenPGP packet.</p>
     * @param buffer the <code>ByteBuffer</code> receiving the packet body
    */
    protected internal override void WriteBody(ByteBuffer buffer)
    {
        //-------------------------
        //	version number
        //--------------------------
        PacketBase.WriteInt(buffer, version, 1);

        //--------------------------
        //         key id
        //--------------------------
        PacketBase.WriteBytes(buffer, keyId.GetBytes(), keyId.GetLength());

        //--------------------------
        //    public-key algorithm
        //--------------------------
        PacketBase.WriteInt(buffer, publicKeyAlgorithm, 1);

        //--------------------------
        //  encryped session key
        //--------------------------
        if (firstValue.GetLength() <= 0)
            throw new PgpException(113, PgpUtil.GetErrorMessage(113));

        // The field layout must match ReadBody: RSA writes one MPI, ElGamal writes two MPIs, and
        // ECDH writes an MPI followed by the already length-prefixed wrapped key.
        if (PgpUtil.IsRsaAlgorithm(publicKeyAlgorithm))
        {
            PacketBase.WriteMpi(buffer, firstValue.GetBytes(), firstValue.GetLength());
        }
        else if (publicKeyAlgorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal)
        {
            PacketBase.WriteMpi(buffer, firstValue.GetBytes(), firstValue.GetLength());
            PacketBase.WriteMpi(buffer, secondValue.GetBytes(), secondValue.GetLength());
        }
        else if (publicKeyAlgorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
        {
            PacketBase.WriteMpi(buffer, firstValue.GetBytes(), firstValue.GetLength());
            buffer.Append (secondValue.GetBytes(), secondValue.GetLength());
        }
        else
        {
            ByteBuffer message = new ByteBuffer ();

            message.SetText ("Unsupport public-key algorithms: ");
            message.AppendText (PgpUtil.GetPublicKeyAlgorithmName(publicKeyAlgorithm));

            throw new PgpException (109, message.GetText());
        }
    }

    /**
     * <p>This method reads the encrytped session key from the body of an OpenPGP packet.</p>
    */
    protected internal override void ReadBody()
    {
        //--------------------------
        //	version number
        //--------------------------
        version = ReadInt(1);

        // Only version 3 is accepted, so any other version fails before the key ID is read.
        if (version != 3)
            throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");

        //--------------------------
        //         key id
        //--------------------------
        keyId.Clear();
        ReadKeyId(keyId);

        //--------------------------
        //    public-key algorithm
        //--------------------------
        publicKeyAlgorithm = ReadInt(1);

        //--------------------------
        //  encryped session key
        //--------------------------
        firstValue.Clear();
        secondValue.Clear();

        // For an unknown algorithm both values stay empty, and WriteBody would later reject the
        // packet.
        if (PgpUtil.IsRsaAlgorithm(publicKeyAlgorithm))
        {
            ReadMpi(firstValue);
        }
        else if (publicKeyAlgorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal)
        {
            ReadMpi(firstValue);
            ReadMpi(secondValue);
        }
        else if (publicKeyAlgorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
        {
            ReadMpi(firstValue);
            // The ECDH wrapped key is a one-byte length followed by that many raw bytes, not an
            // MPI; the length byte is kept in front, as WriteBody writes the value raw.
            int wrappedLength = ReadInt(1);
            ByteBuffer wrapped = new ByteBuffer();
            ReadBytes(wrapped, wrappedLength);
            PacketBase.WriteInt(secondValue, wrappedLength, 1);
            secondValue.Append(wrapped.GetBytes(), wrapped.GetLength());
        }
    }

    public override string ToString()
    {
        // The base call is made for its side effect of filling TextBuffer with the header; its
        // return value is ignored.
        base.ToString();
        TextBuffer.AppendText("\r\n\tVersion: ");
        TextBuffer.AppendInt(GetVersion());
        TextBuffer.AppendText("\r\n\tKeyId: ");
        PgpUtil.AppendHex (this.GetKeyId(), 8, TextBuffer);
        TextBuffer.AppendText("\r\n\tPublic-key algorithm: ");
        TextBuffer.AppendText(PgpUtil.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
        TextBuffer.AppendText("\r\n\tSymmetric algorithm: ");
        TextBuffer.AppendText(PgpUtil.GetSymmetricAlgorithmName(this.GetSymmetricAlgorithm()));

        if (PgpUtil.IsRsaAlgorithm(this.GetPublicKeyAlgorithm()))
        {
            TextBuffer.AppendText("\r\n\tField1: ");
            PgpUtil.AppendHex(this.GetFirstValue(), this.GetFirstValueLength(), TextBuffer);
        }
        else if (
            this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal ||
            this.GetPublicKeyAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH )
        {
            TextBuffer.AppendText("\r\n\tField1: ");
            PgpUtil.AppendHex(this.GetFirstValue(), this.GetFirstValueLength(), TextBuffer);

            TextBuffer.AppendText("\r\n\tField2: ");
            PgpUtil.AppendHex(this.GetSecondValue(), this.GetSecondValueLength(), TextBuffer);
        }
        else
        {
            TextBuffer.AppendText("\r\nUnsupported public-key algorithm");
        }

        return TextBuffer.GetText();
    }

    /// <summary>
    /// Derives a KEK from the ECDH keys and KDF parameters, then AES-wraps or AES-unwraps keyData
    /// into output; the same code serves both directions.
    /// </summary>
    public static void WrapOrUnwrapKey
    (
        ByteBuffer output,
        bool wrapMode,
        byte[] keyData,
        EcSecretKey pubkey,
        EcSecretKey prviKey,
        ByteBuffer derivationData,
        ByteBuffer kdfParameters
    )
    {
        ByteBuffer encSess = new ByteBuffer ();
        int encSessLen = keyData.Length;
        // The error code depends on the direction: 123 when wrapping and 130 when unwrapping.
        int err = wrapMode ? 123 : 130;

        // prepare KDFParams
        int kdfHashAlg = kdfParameters.ByteAt (2);
        int kdfEncrAlg = kdfParameters.ByteAt (3);
        if ((kdfEncrAlg != 7) && (kdfEncrAlg != 8) && (kdfEncrAlg != 9))
            throw new PgpException (err, "Unsupported KDF symmetric algorithm.");

        if ((kdfHashAlg != 8) && (kdfHashAlg != 9) && (kdfHashAlg != 10))
            throw new PgpException (err, "Unsupported KDF Hash algorithm.");

        byte[] curveOid = PgpUtil.GetCurveOid(prviKey.CurveId);
        // The length-prefixed curve OID is placed first in encSess and is passed to the KEK
        // derivation; encSess is overwritten afterwards when wrapping.
        PacketBase.WriteLengthPrefixed (encSess, curveOid);
        byte[] algThird = new byte[]{0x12};
        byte[] algFourth = ByteUtil.GetBytes("Anonymous Sender    ");

        // first compute the KEK
        ByteBuffer kek = new ByteBuffer ();
        RsaCipher cipher = new RsaCipher ();
        cipher.SetPublicKey (pubkey);
        kek.SetBytes (cipher.DeriveKek(prviKey, PgpUtil.GetHashAlgorithmName(kdfHashAlg),
        encSess.GetBytes(), algThird, kdfParameters.GetBytes(), algFourth, derivationData.GetBytes()));

        // now, trimming the kek size
        kek.Truncate (PgpUtil.GetKeySize(kdfEncrAlg)/8);

        // add the padding of 0x08 for wrapping
        if (wrapMode)
        {
            // 0x08 padding
            int padding = 8 - (encSessLen % 8);
            encSess.SetBytes (keyData, encSessLen);
            for (int i = 0 ; i < padding ; i++)
                encSess.AppendChar ((char)padding);
            keyData = encSess.GetBytes();
            encSessLen = encSess.GetLength();
        }

        AesKeyWrapEngine keyWrap = new AesKeyWrapEngine();
        ByteBuffer cipherText = new ByteBuffer ();

        // Any exception from the key wrap is turned into a PgpException with the
        // direction-specific code, and the original exception is dropped.
        try
        {
            if (wrapMode)
            {
                cipherText.SetBytes (keyWrap.Wrap (kek.GetBytes(), keyData, 0, encSessLen));
            }
            else
            {
                cipherText.SetBytes (keyWrap.Unwrap (kek.GetBytes(), keyData, 0, encSessLen));
            }
        }
        catch (System.Exception)
        {
            encSess.Clear();
            encSess.Format ("Failed to %s AES cipher", wrapMode ? "wrap" : "unwrap");
            throw new PgpException (err, encSess.GetText());
        }

        int cpLen = cipherText.GetLength();

        if (!wrapMode)
        {
            //Padding check
            if ((cpLen <= 8) ||
                (cipherText.ByteAt(cpLen-1) > 16) ||
                (cipherText.ByteAt(cpLen-1) > cpLen))
                throw new PgpException (508, "Invalid padded session key.");

            cpLen = cpLen - cipherText.ByteAt(cpLen-1);
        }

        output.SetBytes (cipherText.GetBytes(), cpLen);
        return ;
    }
}
}
