using System.Security.Cryptography;
using QueryRewriting;

namespace QueryRewriting
{
/**
 * <p>This class encapculates a public-key transferable public key packet and
 * a public-subkey packet. The public-subkey packet occurs after the public key packet,
 * and is used for storing information about encryption subkey(s).</p>
 */
internal class PublicKeyPacket
    : PacketBase
{

    //packet specified data:
    protected internal byte Algorithm;    // public-key algorithm under this public key packet
    /// <summary>
    /// Holds the V2, V3 or V4 format number; CheckVersion rejects anything else when reading,
    /// writing or deriving a key.
    /// </summary>
    private int     version;    // this public key version
    private long    creationTime;   // the packet create time
    /// <summary>
    /// This field is written and read only for V2 or V3; zero means the key never
    /// expires.
    /// </summary>
    private int     expirationDays;    // number of days this public key is valid
    private SymmetricCipher     fingerprint   = new SymmetricCipher(); // public key fingerprint
    protected internal ByteBuffer     Modulus   = new ByteBuffer(); // RSA modulus n
    protected internal ByteBuffer     Exponent = new ByteBuffer(); // RSA exponent e
    protected internal ByteBuffer     PrimeP   = new ByteBuffer(); // DSA-p or ElGamal-p
    protected internal ByteBuffer     SubgroupQ   = new ByteBuffer(); // DSA-q
    protected internal ByteBuffer     GeneratorG   = new ByteBuffer(); // DSA-g or ElGamal-g
    protected internal ByteBuffer     PublicY   = new ByteBuffer(); // DSA-y or ElGamal-y
    protected internal ByteBuffer     EcPoint   = new ByteBuffer(); // ECDH, ECDSA or EdDSA ec point
    /// <summary>
    /// Holds -1 until an EC curve is set or parsed.
    /// </summary>
    protected internal int     CurveId;   // ECDH, ECDSA or EdDSA curve id
    /// <summary>
    /// For ECDH this holds exactly 4 bytes, starting with the length byte, then a reserved byte,
    /// the hash ID and the cipher ID; WrapOrUnwrapKey reads bytes 2 and 3.
    /// </summary>
    protected internal ByteBuffer     KdfParameters   = new ByteBuffer(); // ECDH KDF parameters

    /**
     * <p>Default constructor.</p>
     * */
    public PublicKeyPacket()
    {
        this.SetTag(6);
        version = EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4;
        creationTime = PgpUtil.CurrentTime();
        Algorithm = EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA;
        expirationDays = 0;
        CurveId = -1;
    }

    /**
     * <p>Returns the packet version for this object.</p>
     * @return an <code>int</code> indicates the packet version for this object.
    */
     public int GetPacketVersion()
     {
        base.EnsureParsed();
        return version;
    }

    /**
     * <p>Returns the packet creation time for this object.</p>
     * @return a <code>long</code> holding the creation time.
    */
    public long GetCreationTime()
    {
        base.EnsureParsed();
        return creationTime;
    }

    /**
     * <p>returns the number of days that the corresponding public key is supposed to
     * valid. If this value is 0, it indicates that the public key never expires.</p>
     * @return an <code>int</code> indicating the number of days that the corresponding
     * public key is supposed to valid.
    */
    public int GetExpirationDays()
    {
        base.EnsureParsed();
        return expirationDays;
    }

    /**
     * <p>Returns the public-key algorithm of this public key.</p>
     * @return an <code>byte</code> indiciating the public-key algorithm used with this public key.
   */
    public byte GetAlgorithm()
    {
        base.EnsureParsed();
        return Algorithm;
    }

    /**
     * <p>Sets the public-key algorithm used with this public key</p>
     * @param <code>byte</code> the new public-key algorithm associated with this public key.
    */
    public void SetAlgorithm(byte algorithm)
    {
        if (Algorithm != algorithm)
        {
            Algorithm = algorithm;
            base.MarkModified();
        }
    }

    /**
     * <p>Gets the RSA modulus value associated with this public key.</p>
     * @return a <code>byte[]</code> containing RSA modulus value associated with this public key. If
     * the public-key algorithm used with this public key is not RSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetModulus()
    {
        base.EnsureParsed();
        return Modulus.GetBytes();
    }

    /**
     * <p>Gets the length of RSA modulus value associated with this public key</p>
     * @return an <code>int</code> the length of RSA modulus value associated with this public key. If
     * the public-key algorithm used with this public key is not RSA public key algorithm, the return
     * value is undefined.
    */
    public int GetModulusLength()
    {
        base.EnsureParsed();
        return Modulus.GetLength();
    }

    /**
     * <p>Sets the RSA modulus associated with this public key and its length.</p>
     * @param bytes a <code>byte[]</code> containing RSA modulus value associated with this public key.
     * @param length the number of bytes of the RSA modulus.
    */
    public void SetModulus(byte[] bytes, int length)
    {
        Modulus.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the RSA exponent associated with this public key.</p>
     * @return a <code>byte[]</code> containing RSA exponent associated with this public key. If
     * the public-key algorithm used with this public key is not RSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetExponent()
    {
        base.EnsureParsed();
        return Exponent.GetBytes();
    }

    /**
     * <p>Gets the RSA exponent length.</p>
     * @return <code>int</code>
    */
    public int GetExponentLength()
    {
        base.EnsureParsed();
        return Exponent.GetLength();
    }

    /**
     * <p>Sets the RSA exponent and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing RSA exponent associated with this public key.
     * @param length the number of bytes of the RSA exponent.
    */
    public void SetExponent(byte[] bytes, int length)
    {
        Exponent.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the DSA p value associated with this public key.</p>
     * @return a <code>byte[]</code> containing DSA p value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetPrimeP()
    {
        base.EnsureParsed();
        return PrimeP.GetBytes();
    }

    /**
     * <p>Gets the length of DSA p value associated with this public key.</p>
     * @return an <code>int</code> containing length of DSA p value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key, the return
     * value is undefined.
    */
    public int GetPrimePLength()
    {
    base.EnsureParsed();
    return PrimeP.GetLength();
    }

    /**
     * <p>Sets the DSA p and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing DSA p associated with this public key.
     * @param length the number of bytes of DSA p.
    */
    public void SetPrimeP(byte[] bytes, int length)
    {
        PrimeP.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the DSA q value associated with this public key.</p>
     * @return a <code>byte[]</code> containing DSA q value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetSubgroupQ()
    {
        base.EnsureParsed();
        return SubgroupQ.GetBytes();
    }

    /**
     * <p>Gets the length of DSA q value associated with this public key.</p>
     * @return an <code>int</code> containing length of DSA q value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key, the return
     * value is undefined.
    */
    public int GetSubgroupQLength()
    {
    base.EnsureParsed();
    return SubgroupQ.GetLength();
    }

    /**
     * <p>Sets the DSA q and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing DSA q associated with this public key.
     * @param length the number of bytes of DSA q.
    */
    public void SetSubgroupQ(byte[] bytes, int length)
    {
        SubgroupQ.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the DSA g value associated with this public key.</p>
     * @return a <code>byte[]</code> containing DSA g value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetGeneratorG()
    {
        base.EnsureParsed();
        return GeneratorG.GetBytes();
    }

    /**
     * <p>Gets the length of DSA g value associated with this public key.</p>
     * @return an <code>int</code> containing length of DSA g value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key, the return
     * value is undefined.
    */
    public int GetGeneratorGLength()
    {
        base.EnsureParsed();
        return GeneratorG.GetLength();
    }

    /**
     * <p>Sets the DSA g and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing DSA g associated with this public key.
     * @param length the number of bytes of DSA g.
    */
    public void SetGeneratorG(byte[] bytes, int length)
    {
        GeneratorG.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the DSA y value associated with this public key.</p>
     * @return a <code>byte[]</code> containing DSA y value associated with this public key. If
     * the public-key algorithm used with this public key is not DSA public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetPublicY()
    {
        base.EnsureParsed();
        return PublicY.GetBytes();
    }

    /**
     * <p>Gets the length of DSA y value associated with this public key.</p>
     * @return an <code>int</code> containing length of DSA y value associated with this public key.
     * If the public-key algorithm used with this public key is not DSA nor ElGamal, the return value is undefined.
    */
    public int GetPublicYLength()
    {
        base.EnsureParsed();
        return PublicY.GetLength();
    }

    /**
     * <p>Sets the DSA y and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing DSA y associated with this public key.
     * @param length the number of bytes of DSA y.
    */
    public void SetPublicY(byte[] bytes, int length)
    {
        PublicY.SetBytes (bytes, length);
        base.MarkModified();
    }

    /**
     * <p>Gets the ECC curve associated with this public key.</p>
     * @return a <code>int</code> indicating the ECC curve. If
     * the public-key algorithm used with this public key is not ECDSA, EdDSA or ECDH public key
     * algorithm, the return value is undefined.
    */
    public int GetCurveId()
    {
        base.EnsureParsed();
        return CurveId;
    }

    /**
     * <p>Sets the ECC curve associated with this public key.</p>
     * @param curveId a <code>int</code> indicating the ECC curve.
    */
    public void SetCurveId(int curveId)
    {
        CurveId = curveId;
        base.MarkModified();
    }

    /**
     * <p>Gets ECC/MPI point value associated with this public key.</p>
     * @return a <code>byte[]</code> containing the octet string of represneting the point on ecc curve. If
     * the public-key algorithm used with this public key is not ECDSA/EdDSA/ECDH public key algorithm, the return
     * value is undefined.
    */
    public byte[] GetEcPoint()
    {
        base.EnsureParsed();
        return EcPoint.GetBytes();
    }

    /**
     * <p>Gets the length of ECC point associated with this public key.</p>
     * @return an <code>int</code> containing length of the ECC point associated with this public key.
     * If the public-key algorithm used with this public key is not ECDH/ECDSA/EdDSA, the return value is undefined.
    */
    public int GetEcPointLength()
    {
        base.EnsureParsed();
        return EcPoint.GetLength();
    }

    /**
     * <p>Sets ECC point and its length associated with this public key.</p>
     * @param bytes a <code>byte[]</code> containing the octet string of represneting the point on ecc curve.
     * @param length the number of bytes of the ECC point.
    */
    public void SetEcPoint(byte[] bytes, int length)
    {
        EcPoint.SetBytes (bytes, length);
        base.MarkModified();
    }


    /**
     * <p>Gets the ECC kdf value associated with this public key.</p>
     * @return a <code>byte[]</code> containing the KDF used with this public key. If
     * the public-key algorithm used with this  public key is not ECDH public key algorithm,
     * the return value is undefined.
    */
    public byte[] GetKdfParameters()
    {
        base.EnsureParsed();
        return KdfParameters.GetBytes();
    }


    public int GetKdfParametersLength()
    {
        base.EnsureParsed();
        return KdfParameters.GetLength();
    }

    public virtual int GetBodyLength()
    {
        return base.GetLength();
    }

    /**
     * <p>Returns the parameters of the public key carried by this packet.</p>
     * @return an <code>RSAParameters</code>, <code>DSAParameters</code>,
     * <code>ElGamalParameters</code> or <code>EcSecretKey</code> object.
    */
    public object CreatePublicKeyParameters()
    {
        this.CheckVersion(GetPacketVersion());

        if (GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA
            || GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSAEnc
            || GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSASign)
        {
            RSAParameters rsaParams = new RSAParameters();
            rsaParams.Modulus = GetModulus();
            rsaParams.Exponent = this.GetExponent();
            return rsaParams;
        }

        if (GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgDSA)
        {
            DSAParameters dsaParams = new DSAParameters ();
            dsaParams.Y = GetPublicY();
            dsaParams.P = this.GetPrimeP();
            dsaParams.G = this.GetGeneratorG();
            dsaParams.Q = GetSubgroupQ();
            return dsaParams;
        }

        if (GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal)
        {
            if ((FipsMode.Enabled))
                throw new PgpException (109, "ElGamal is not a FIPS compliant algorithm.");

            ElGamalParameters elGamalParams = new ElGamalParameters();
            elGamalParams.P = this.GetPrimeP();
            elGamalParams.G = this.GetGeneratorG();
            elGamalParams.Y = GetPublicY();
            return elGamalParams;
        }

        if (GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH
            || GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDSA
            || GetAlgorithm() == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgEDDSA)
        {
            EcSecretKey ecKey = new EcSecretKey ();
            ecKey.CurveId = this.GetCurveId();
            if (ecKey.UsesRawKey())
            {
                ecKey.RawKey = PgpUtil.DecodeCurvePoint (GetEcPoint());
            }
            else
            {
                ecKey.SetPoint (GetEcPoint());
            }
            return ecKey;
        }

        ByteBuffer message = new ByteBuffer ();
        message.SetText("Unsupport public-key algorithms: ");
        message.AppendText (PgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));

        throw new PgpException (109, message.GetText());
    }

    /// <summary>set the public key
    /// params</summary>
    public virtual void SetPublicKeyParameters(object parameters)
    {
        if (parameters is System.Security.Cryptography.RSAParameters
            || parameters is System.Security.Cryptography.RSAParameters)
        {
            System.Security.Cryptography.RSAParameters rsaPub = (System.Security.Cryptography.RSAParameters)parameters;

            // Leading zero bytes are stripped from the modulus so that its stored length and the
            // MPI bit count match the real value. This loops until the first byte is nonzero.
            while (rsaPub.Modulus[0] == 0)
            {
                byte[] encrypted = new byte[rsaPub.Modulus.Length - 1];
                DictionaryUtil.Copy (rsaPub.Modulus, 1, encrypted, 0, encrypted.Length);
                rsaPub.Modulus = encrypted;
            }

            this.SetModulus (rsaPub.Modulus, rsaPub.Modulus.Length);
            this.SetExponent (rsaPub.Exponent, rsaPub.Exponent.Length);
            // Every RSA parameter set is stored as general-purpose RSA, whatever the sign-only or
            // encrypt-only algorithm ID was before.
            this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA);
        }
        else if (parameters is  System.Security.Cryptography.DSAParameters)
        {
            System.Security.Cryptography.DSAParameters pub = (System.Security.Cryptography.DSAParameters)parameters;
            this.SetPublicY (pub.Y, pub.Y.Length);
            this.SetPrimeP (pub.P, pub.P.Length);
            this.SetGeneratorG (pub.G, pub.G.Length);
            this.SetSubgroupQ (pub.Q, pub.Q.Length);
            this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgDSA);
        }
        else if (parameters is  ElGamalParameters)
        {
            if ((FipsMode.Enabled))
                throw new PgpException (109, "ElGamal is not a FIPS compliant algorithm.");

            ElGamalParameters pub = (ElGamalParameters)parameters;
            this.SetPrimeP (pub.P, pub.P.Length);
            this.SetGeneratorG (pub.G, pub.G.Length);
            this.SetPublicY (pub.Y, pub.Y.Length);
            this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal);
        }
        else if (parameters is  EcSecretKey)
        {
            EcSecretKey pub = (EcSecretKey)parameters;
            // Ed25519 and X25519 set the curve ID like the other curves; every other curve is
            // stored as ECDSA.
            if (pub.IsEd25519() || pub.IsX25519())
            {
                this.SetCurveId (pub.CurveId);
                byte[] pubBytes = PgpUtil.EncodeCurvePoint (pub.RawKey);
                this.SetEcPoint (pubBytes, pubBytes.Length);
                if (pub.IsX25519())
                {
                    this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH);
                }
                else
                {
                    this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgEDDSA);
                }
            }
            else
            {
                this.SetCurveId (pub.CurveId);
                byte[] pubBytes = pub.GetPoint(false);
                this.SetEcPoint (pubBytes, pubBytes.Length);
                this.SetAlgorithm (EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDSA);
            }
        }
        else
        {
            ByteBuffer message = new ByteBuffer ();
            message.SetText("Unsupport public-key algorithms: ");
            // The error message names the algorithm already held, because the type of the argument
            // is unknown.
            message.AppendText (PgpUtil.GetPublicKeyAlgorithmName(GetAlgorithm()));
            throw new PgpException (109, message.GetText());
        }
    }

    /**
     * <p>Writes the 8-byte key ID of this packet to the specified buffer.</p>
     * @exception PgpException
    */
    public void WriteKeyId(ByteBuffer output)
    {
        this.CheckVersion (GetPacketVersion());
        ByteBuffer fingerPrint = new ByteBuffer ();

        // For V4 the key ID is the last 8 bytes of the fingerprint; for V2 and V3 it is the low 8
        // bytes of the RSA modulus.
        if (GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4)
        {
            this.WriteFingerprint(fingerPrint);
            fingerPrint.RemoveStart (fingerPrint.GetLength() - 8);
            output.Append (fingerPrint.GetBytes(), 8);
        }
        else
        {
            base.EnsureParsed();
            output.Append (Modulus.GetBytesFrom(Modulus.GetLength()-8), 8);
        }
    }

    /**
     * <p>Encodes the public key of this packet and writes it to a specified file.</p>
     * @param fileName name of the file into which the public key should be written.
     * @exception PgpException
    */
    public void WriteKeyFile(string fileName, ByteBuffer result)
    {
        ByteBuffer content = new ByteBuffer ();
        this.WriteKeyMaterial (content);
        content.AppendText(".key");
        PgpUtil.WriteFile (fileName, content.GetText(), result);
    }

    /**
     * <p>Encodes the public key carried by this packet into the specified buffer.</p>
     * @param <code>ByteBuffer</code>
     * @exception PgpException
    */
    public void WriteKeyMaterial(ByteBuffer output)
    {
        object keyParameters = this.CreatePublicKeyParameters();
        KeyEncoder.Encode (keyParameters, output);
    }

    /**
     * <p>Appends the fingerprint of this public key to the specified buffer.</p>
     * @param output the <code>ByteBuffer</code> receiving the fingerprint
     */
    public void WriteFingerprint(ByteBuffer output)
    {
        this.CheckVersion (GetPacketVersion());

        // The cached fingerprint is reused unless it is empty or the packet has been modified
        // since parsing.
        if (fingerprint.GetLength() <= 0 || base.IsModified())
        {
            ByteBuffer tmp = new ByteBuffer ();
            RsaCipher digest;

            if (GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4)
            {
                // For V4 the hash input is 0x99, a two-byte body length and the body, regardless
                // of the actual tag, so that subkeys hash like primary keys.
                tmp.AppendByte ((byte)0x99);
                PacketBase.WriteInt (tmp, GetBodyLength(), 2);
            }

            // Digest ID 2 is used for V4 and ID 1 for V2 and V3; in V2 and V3 only the modulus and
            // exponent bytes are hashed.
            digest = PgpUtil.CreateDigest ((GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4)? 2 : 1);

            try
            {
                if (GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4)
                {
                    tmp.Append (base.GetBody(), GetBodyLength());
                }
                else if (GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV2
                    || GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV3)
                {
                    tmp.Append (this.GetModulus(), this.GetModulusLength());
                    tmp.Append (this.GetExponent(), this.GetExponentLength());
                }

                PgpUtil.UpdateDigest (digest, tmp.GetBytes(), tmp.GetLength());
                PgpUtil.FinishDigest (digest, fingerprint);
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                throw new PgpException (e);
            }
        }

        output.Append (fingerprint.GetBytes(), fingerprint.GetLength());
    }

    private void CheckVersion (int packetVersion)
    {
        ByteBuffer message = new ByteBuffer ();
        if (!(packetVersion == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV2
            || packetVersion == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV3
            || packetVersion == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV4))
        {
            message.SetText("Do not support version ");
            message.AppendInt (packetVersion);
            message.AppendText(" public key or public-subkey packet");
            throw new PgpException(108, message.GetText());
        }
    }

    /**
     * <p>Encodes this packet and writes it to a specified packet data buffer.</p>
     * @param <code>ByteBuffer</code>
     * @exception PgpException
    */
    protected internal override void WriteBody(ByteBuffer buffer)
    {
        this.CheckVersion (version);
        PacketBase.WriteInt(buffer, version, 1);
        PacketBase.WriteTime(buffer, creationTime);

        if (version == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV3
            ||version == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV2)
        {
            PacketBase.WriteInt (buffer, expirationDays, 2);
        }

        PacketBase.WriteInt(buffer, Algorithm, 1);

        // encoding p and q first; if the public key is DSA/ElGamal, the
        // p and q should be encoded in front of the public component y.
        switch (Algorithm)
        {
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSASign:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSAEnc:
                PacketBase.WriteMpi (buffer, Modulus.GetBytes(), Modulus.GetLength());
                PacketBase.WriteMpi (buffer, Exponent.GetBytes(), Exponent.GetLength());
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgDSA:
                PacketBase.WriteMpi (buffer, PrimeP.GetBytes(), PrimeP.GetLength());
                PacketBase.WriteMpi (buffer, SubgroupQ.GetBytes(), SubgroupQ.GetLength());
                PacketBase.WriteMpi (buffer, GeneratorG.GetBytes(), GeneratorG.GetLength());
                PacketBase.WriteMpi (buffer, PublicY.GetBytes(), PublicY.GetLength());
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal:
                PacketBase.WriteMpi (buffer, PrimeP.GetBytes(), PrimeP.GetLength());
                PacketBase.WriteMpi (buffer, GeneratorG.GetBytes(), GeneratorG.GetLength());
                PacketBase.WriteMpi (buffer, PublicY.GetBytes(), PublicY.GetLength());
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgEDDSA:
                byte[] curveOid = PgpUtil.GetCurveOid (this.GetCurveId());
                PacketBase.WriteLengthPrefixed (buffer, curveOid);
                PacketBase.WriteMpi (buffer, EcPoint.GetBytes(), EcPoint.GetLength());
                if (Algorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
                {
                    // Stored ECDH KDF parameters are written only if they are exactly 4 bytes
                    // long; otherwise a fixed 4-byte default set is written.
                    if (KdfParameters.GetLength() == 4)
                    {
                        buffer.Append (KdfParameters.GetBytes(), 4);
                    }
                    else
                    {
                        byte[] kdf = {0x03, 0x01, 0x08, 0x09};
                        buffer.Append (kdf, 4);
                    }
                }
                break;
            default:
                ByteBuffer message = new ByteBuffer ();
                message.AppendText("Unsupport public-key algorithms: ");
                message.AppendText (PgpUtil.GetPublicKeyAlgorithmName(Algorithm));
                throw new PgpException(109, message.GetText());
        }
    }

    /**
     * <p>Reads the body of a public key/public-subkey packet
     * and populates the attributes in this class.</p>
     * @exception PgpException
    */
    protected internal override void ReadBody()
    {
        ByteBuffer oid;
        int localLen;

        this.version = ReadInt(1);
        this.CheckVersion (this.version);
        creationTime = base.ReadTime();

        // Expiration days are read for V2 and V3, as WriteBody writes them.
        if (this.version == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV3
            ||this.version == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV2)
        {
            expirationDays = ReadInt(2);
        }

        Algorithm = (byte)ReadInt(1);

        switch (Algorithm)
        {
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSASign:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSAEnc:
                Modulus.Clear();
                Exponent.Clear();
                this.ReadMpi(Modulus);
                this.ReadMpi(Exponent);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgDSA:
                PrimeP.Clear();
                SubgroupQ.Clear();
                GeneratorG.Clear();
                PublicY.Clear();
                this.ReadMpi(PrimeP);
                this.ReadMpi(SubgroupQ);
                this.ReadMpi(GeneratorG);
                this.ReadMpi(PublicY);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal:
                PrimeP.Clear(); // p
                GeneratorG.Clear(); // g
                PublicY.Clear(); // y
                this.ReadMpi(PrimeP);
                this.ReadMpi(GeneratorG);
                this.ReadMpi(PublicY);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgEDDSA:
                oid = new ByteBuffer ();
                EcPoint.Clear();
                this.ReadLengthPrefixed (oid);
                this.ReadMpi (EcPoint);

                CurveId = PgpUtil.GetCurveIdFromOid (oid.GetBytes());

                if (Algorithm == EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH)
                {
                    localLen = ReadInt(1);
                    KdfParameters.Clear();
                    // The length byte is kept as the first byte, so a valid set is the length 3
                    // followed by 3 bytes, 4 bytes in all; any other total is rejected.
                    KdfParameters.AppendChar ((char)localLen);
                    this.ReadBytes (KdfParameters, localLen);

                    if (KdfParameters.GetLength() != 4)
                        throw new PgpException (145, "Invalid KDF parameters.");
                }
                break;
            default:
                // An unknown algorithm is accepted here with no key material, and fails later in
                // WriteBody or CreatePublicKeyParameters.
                break;
        }
    }

    public override string ToString()
    {
        base.ToString();
        TextBuffer.AppendText("\r\n\tKeyId: ");
            // Computing the key ID and the fingerprint requires a supported version, so this dump
            // throws for versions outside V2, V3 and V4.
            ByteBuffer fingerPrint = new ByteBuffer ();
            this.WriteKeyId(fingerPrint);
            PgpUtil.AppendHex(fingerPrint.GetBytes(), fingerPrint.GetLength(), TextBuffer);

        TextBuffer.AppendText("\r\n\tFingerPrint: ");
            fingerPrint.Clear();
            this.WriteFingerprint(fingerPrint);
            PgpUtil.AppendHex(fingerPrint.GetBytes(), fingerPrint.GetLength(), TextBuffer);

        TextBuffer.AppendText("\r\n\tVersion: ");
        TextBuffer.AppendInt(GetPacketVersion());

        TextBuffer.AppendText("\r\n\tCreated Time: ");
        PgpUtil.AppendDate (this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", TextBuffer);

        if (GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV2 || GetPacketVersion() == EvdeFenPublicKeyPacketVersion.EvdeFenPubKeyPacketV3)
        {
            TextBuffer.AppendText("\r\n\tExpire Days: ");
            TextBuffer.AppendInt (this.GetExpirationDays());
        }

        TextBuffer.AppendText("\r\n\tAlgorithm: ");
        TextBuffer.AppendText(PgpUtil.GetPublicKeyAlgorithmName(this.GetAlgorithm()));

        switch (GetAlgorithm())
        {
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSASign:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgRSAEnc:
                TextBuffer.AppendText("\r\n\tn: ");
                PgpUtil.AppendHex (this.GetModulus(), this.GetModulusLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\te: ");
                PgpUtil.AppendHex (this.GetExponent(), this.GetExponentLength(), TextBuffer);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgDSA:
                TextBuffer.AppendText("\r\n\tp: ");
                PgpUtil.AppendHex (this.GetPrimeP(), this.GetPrimePLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\tq: ");
                PgpUtil.AppendHex (this.GetSubgroupQ(), this.GetSubgroupQLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\tg: ");
                PgpUtil.AppendHex (this.GetGeneratorG(), this.GetGeneratorGLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\ty: ");
                PgpUtil.AppendHex (this.GetPublicY(), this.GetPublicYLength(), TextBuffer);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgElGamal:
                TextBuffer.AppendText("\r\n\tp: ");
                PgpUtil.AppendHex (this.GetPrimeP(), this.GetPrimePLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\tg: ");
                PgpUtil.AppendHex (this.GetGeneratorG(), this.GetGeneratorGLength(), TextBuffer);
                TextBuffer.AppendText("\r\n\ty: ");
                PgpUtil.AppendHex (this.GetPublicY(), this.GetPublicYLength(), TextBuffer);
                break;
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDH:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgECDSA:
            case EvdeFenPublicKeyAlgorithm.EvdeFenPubKeyAlgEDDSA:
                TextBuffer.AppendText("\r\n\tCurve name: ");
                TextBuffer.AppendText(PgpUtil.GetCurveName(this.GetCurveId()));
                TextBuffer.AppendText("\r\n\tEC point: ");
                PgpUtil.AppendHex(this.GetEcPoint(), this.GetEcPointLength(), TextBuffer);
                break;
            default:
                TextBuffer.AppendText("\r\n\tUnsupported public-key algorithm");
                break;
        }

        return TextBuffer.GetText();
    }

    /**
     * <p>
     * Copy the key attributes under the specified PublicKeyPacket object. </p>
     * @param other the packet whose attributes will be copied into this object.
    */
    public void CopyFrom(PublicKeyPacket other)
    {
        // For tags 7 and 5 only GetBodyLength bytes are copied; other tags pass -1 to CopyPacket.
        if (((PacketBase)other).GetTag() == 7
            || ((PacketBase)other).GetTag() == 5)
        {
            this.CopyPacket((PacketBase)other, other.GetBodyLength());
        }
        else
        {
            this.CopyPacket((PacketBase)other, -1);
        }

        version = other.version;
        creationTime = other.creationTime;
        expirationDays = other.expirationDays;
        Algorithm = other.Algorithm;
        fingerprint.CopyFrom(other.fingerprint);
        Modulus.CopyFrom (other.Modulus);
        Exponent.CopyFrom (other.Exponent);
        PrimeP.CopyFrom (other.PrimeP);
        SubgroupQ.CopyFrom (other.SubgroupQ);
        GeneratorG.CopyFrom (other.GeneratorG);
        PublicY.CopyFrom (other.PublicY);
        CurveId = other.CurveId;
        EcPoint.CopyFrom (other.EcPoint);
        KdfParameters.CopyFrom (other.KdfParameters);
    }

    /**
     * <p>
     * Copies the packet header and key attributes of the specified packet into this object. </p>
     * @param other the packet to copy from
    */
    public virtual void ApplyFrom(PublicKeyPacket other)
    {
        // Unlike CopyFrom, only the header is copied here; the key fields are then copied one by
        // one.
        this.CopyHeader ((PacketBase)other);

        version = other.version;
        creationTime = other.creationTime;
        expirationDays = other.expirationDays;
        Algorithm = other.Algorithm;
        fingerprint.CopyFrom(other.fingerprint);
        Modulus.CopyFrom (other.Modulus);
        Exponent.CopyFrom (other.Exponent);
        PrimeP.CopyFrom (other.PrimeP);
        SubgroupQ.CopyFrom (other.SubgroupQ);
        GeneratorG.CopyFrom (other.GeneratorG);
        PublicY.CopyFrom (other.PublicY);
        CurveId = other.CurveId;
        EcPoint.CopyFrom (other.EcPoint);
        KdfParameters.CopyFrom (other.KdfParameters);
    }
}
}
