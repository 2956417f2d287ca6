/*
 * Parses, writes and uses a session key packet protected by a passphrase. ReadBody accepts the
 * version 4 layout (algorithm, S2K, encrypted key) and the version 5 or 6 layout: a count byte,
 * the algorithm ids, S2K, nonce, encrypted key and tag. WriteBody writes version 4 or the version
 * 6 layout back. DeriveSessionKey turns the passphrase into a key through the S2K specifier. It
 * then unwraps a stored encrypted key or, for version 6 with no stored key, wraps the buffer's
 * contents and stores the result. BuildHeader supplies the bytes that both key derivation and AEAD
 * bind to.
 */
namespace QueryRewriting {
using System;
using System.Security.Cryptography;

/**
 * Symmetric Key Encrypted Session Key Packet (Version 4, 5 or 6) (Type Id 3h)
 */
internal sealed class SymmetricKeyEncryptedSessionPacket : PacketBase
{
    /// <summary>
    /// 4 means CFB-wrapped keys and 6 means AEAD-wrapped keys; SetAeadAlgorithm moves to 6 whenever
    /// a nonzero algorithm is set.
    /// </summary>
    private int version;
    private byte symmetricAlgorithm;
    private byte aeadAlgorithm;
    private StringToKeySpecifier stringToKey = new StringToKeySpecifier();
    private global::TextBuffer encryptedKey = new global::TextBuffer();
    private global::TextBuffer aeadTag = new global::TextBuffer();
    private global::TextBuffer aeadNonce = new global::TextBuffer();

    public SymmetricKeyEncryptedSessionPacket() :
        base()
    {
        k(3);
        version = 4;
        symmetricAlgorithm = 3;
        aeadAlgorithm = 0;
    }

    public int GetVersion()
    {
        k();
        return version;
    }

    /// <summary>
    /// The setters call Y() only when the value actually changes.
    /// </summary>
    public void SetVersion(int value)
    {
        if (version != value) {
            version = value;
            Y();
        }
    }

    public byte GetSymmetricAlgorithm()
    {
        k();
        return symmetricAlgorithm;
    }

    public void SetSymmetricAlgorithm(byte algorithm)
    {
        if (symmetricAlgorithm != algorithm) {
            symmetricAlgorithm = algorithm;
            Y();
        }
    }

    public StringToKeySpecifier GetStringToKey()
    {
        k();
        return stringToKey;
    }

    public byte[] GetEncryptedKey()
    {
        k();
        return encryptedKey.M();
    }

    public int GetEncryptedKeyLength()
    {
        k();
        return encryptedKey.q();
    }

    public int GetAeadAlgorithm()
    {
        k();
        return aeadAlgorithm;
    }

    /// <summary>
    /// A nonzero AEAD algorithm forces version 6, because only the non-4 layout in WriteBody
    /// carries the AEAD fields.
    /// </summary>
    public void SetAeadAlgorithm(byte algorithm)
    {
        if (aeadAlgorithm != algorithm) {
            aeadAlgorithm = algorithm;

            if (aeadAlgorithm != 0) {
                version = 6;
            }

            Y();
        }
    }

    public void DeriveSessionKey(string passphrase, ByteBuffer2 buffer)
    {
        try {
            // buffer receives the S2K output, sized for symmetricAlgorithm, and serves as the key
            // in the steps below.
            StringToKeySpecifier s2k = GetStringToKey(); s2k.DeriveKey(buffer, passphrase, CryptoUtil.ic(symmetricAlgorithm));

            if (GetEncryptedKey() != null && GetEncryptedKeyLength() > 0) {
                // Version 4 decrypts the stored key in CFB with a zero IV. The first plaintext
                // byte replaces symmetricAlgorithm, and the rest becomes the session key in
                // buffer.
                if (version == 4) {
                    AeadCipher2 cipher = CryptoUtil.N(symmetricAlgorithm, buffer.u(),
                        new byte[CryptoUtil.G(symmetricAlgorithm) / 8], true, CipherMode.CFB,
                        PaddingMode.None);

                    byte[] decrypt = cipher.G(GetEncryptedKey(), 0, GetEncryptedKeyLength(), true);
                    symmetricAlgorithm = decrypt[0];
                    buffer.i(ByteUtils.L(decrypt, 1, decrypt.Length - 1));
                } else if (version == 6) {
                    // Version 6 derives a wrapping key from the header and the S2K output with an
                    // empty salt, then decrypts the encrypted key and tag joined into one input.
                    byte[] prefix = BuildHeader();
                    byte[] key = CryptoUtil.i(3, prefix, EmptyArrays.edg, buffer.u(),
                        CryptoUtil.ic(symmetricAlgorithm) / 8);

                    AeadCipher2 cipher = CryptoUtil.i(symmetricAlgorithm, aeadAlgorithm, key, aeadNonce.M(), prefix,
                        CryptoUtil.iO(aeadAlgorithm), true);

                    buffer.G();

                    ByteBuffer2 bufferpix = new ByteBuffer2();

                    bufferpix.u(GetEncryptedKey(), GetEncryptedKeyLength());
                    bufferpix.u(aeadTag.M(), aeadTag.q());

                    buffer.i(cipher.C(bufferpix.u(), 0, bufferpix.D(), true));
                } else {
                    throw new PgpException(108,
                        "Unsupport version of Session key Packet.");
                }
            } else {
                // With no stored key, only version 6 with AEAD wraps buffer; in every other case
                // buffer keeps the S2K output. aeadNonce is filled with the nonce length, and the
                // output is split into the encrypted key and the trailing tag, e.g. 48 bytes with
                // a 16-byte tag split as 32 and 16.
                if (aeadAlgorithm != 0 && version == 6) {
                    int tag = CryptoUtil.iO(aeadAlgorithm);
                    int bytes = CryptoUtil.ip(aeadAlgorithm);

                    CryptoUtil.A(aeadNonce, bytes);

                    byte[] prefix = BuildHeader();
                    byte[] key = CryptoUtil.i(3, prefix, EmptyArrays.edg, buffer.u(),
                        CryptoUtil.ic(symmetricAlgorithm) / 8);
                    AeadCipher2 cipher = CryptoUtil.i(symmetricAlgorithm, aeadAlgorithm, key, aeadNonce.M(), prefix,
                        tag, false);

                    byte[] decrypt = cipher.r(buffer.u(), 0, buffer.D(), true);

                    encryptedKey.E(ByteUtils.L(decrypt, 0, decrypt.Length - tag));
                    aeadTag.E(ByteUtils.L(decrypt, decrypt.Length - tag, tag));

                    Y();
                }
            }
        } catch (System.Exception ex) {
            throw new PgpException(ex, 130, CryptoUtil.iK(130));
        }
    }

    protected internal override void WriteBody(global::TextBuffer output)
    {
        if (version == 4) {
            PacketBase.v(output, version, 1);
            PacketBase.v(output, symmetricAlgorithm & 0xff, 1);
            PacketBase.F(output, stringToKey);

            if (encryptedKey.q() >= 0) {
                output.F(encryptedKey.M(), encryptedKey.q());
            }
        } else {
            //  Version 6.
            PacketBase.v(output, version, 1);

            global::TextBuffer extained = new global::TextBuffer();
            PacketBase.F(extained, stringToKey);

            int extainedLength = extained.q();

            // The count byte covers the three fixed bytes after it, the S2K and the nonce, which
            // is how ReadBody recovers the nonce length; a 20-byte S2K and a 16-byte nonce give
            // 39.
            int length = 3 + extainedLength + aeadNonce.q();

            PacketBase.v(output, length, 1);
            PacketBase.v(output, symmetricAlgorithm, 1);
            PacketBase.v(output, aeadAlgorithm, 1);
            PacketBase.v(output, extainedLength, 1);

            output.F(extained.M(), extained.q());
            output.F(aeadNonce.M(), aeadNonce.q());
            output.F(encryptedKey.M(), encryptedKey.q());
            output.F(aeadTag.M(), aeadTag.q());
        }
    }

    protected internal override void ReadBody()
    {
        version = F(1);

        if (version == 4) {
            symmetricAlgorithm = (byte)F(1);

            u(stringToKey);

            encryptedKey.v();
            s(encryptedKey, -1);
        } else if (version == 5 || version == 6) {
            int length = F(1);

            symmetricAlgorithm = (byte)F(1);
            aeadAlgorithm = (byte)F(1);

            // Only AEAD algorithm ids 2 and 3 are accepted; anything else throws code 108.
            if (aeadAlgorithm != 2 && aeadAlgorithm != 3) {
                string err = "Do not support AEAD Algorithm ID " + aeadAlgorithm;
                throw new PgpException(108, err);
            }

            int extainedLength = F(1);

            u(stringToKey);

            // tagLen is the nonce length: the count byte minus the three fixed bytes and the S2K
            // length.
            int tagLen = length - 3 - extainedLength;

            aeadNonce.v();
            s(aeadNonce, tagLen);

            //  Get the remaining bytes
            global::TextBuffer temp = new global::TextBuffer();
            s(temp, -1);

            // The rest of the body is the encrypted key followed by a tag whose length comes from
            // the AEAD algorithm.
            int keySize = temp.q() - CryptoUtil.iO(aeadAlgorithm);

            encryptedKey.k(temp.M(), keySize);
            aeadTag.E(temp.JW(keySize));
        } else {
            global::TextBuffer temp = new global::TextBuffer();
            temp.k("Do not support version ");
            temp.N(version);
            temp.B(" symmetric key encrypted session key packet.");
            throw new PgpException(108, temp.L());
        }
    }

    private byte[] BuildHeader()
    {
        // These bytes go into both the key derivation and the AEAD associated data, so wrapping
        // and unwrapping must see the same version and algorithms.
        byte[] header = new byte[4];
        header[0] = (byte)(G() | 0xc0);
        header[1] = (byte)version;
        header[2] = symmetricAlgorithm;
        header[3] = aeadAlgorithm;
        return header;
    }

    public override sealed string ToString()
    {
        // Set stringbuffer
        base.ToString();

        int version = GetVersion();
        M.B("\r\n\tVersion: ");
        M.N(version);

        M.B("\r\n\tSymmetric Algorithm: ");
        M.B(CryptoUtil.NK(GetSymmetricAlgorithm()));

        M.B("\r\n\tS2K: ");
        M.B(stringToKey.ToString());
        M.B("\r\n\tEncrypted Session Key: ");
        CryptoUtil.iS(GetEncryptedKey(), GetEncryptedKeyLength(), M);

        // The AEAD fields are printed only for versions above 4.
        if (version > 4) {
            M.B("\r\n\tAEAD algorithm: ");
            M.B(CryptoUtil.NO(GetAeadAlgorithm()));

            M.B("\r\n\tAEAD Nonce: ");
            CryptoUtil.iS(aeadNonce.M(), aeadNonce.q(), M);

            M.B("\r\n\tAEAD Tag: ");
            CryptoUtil.iS(aeadTag.M(), aeadTag.q(), M);
        }

        return M.L();
    }
}}
