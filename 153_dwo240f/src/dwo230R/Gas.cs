/*
 * Implements Diffie-Hellman key agreement over fixed prime groups with generator 2, plus a
 * curve-based variant, behind one abstract base. A caller gets an instance from CreateClient,
 * CreateServer or CreateEcdh. It then calls Initialize, or sets the prime, generator or curve
 * directly, to pick a group and generate a key pair. Next it passes the peer's public value
 * through SetPeerPublicKey and reads GetSharedSecret. The client and server subclasses differ only
 * in which of clientPublic and serverPublic holds the own value and which holds the peer's. Static
 * tables pair each supported bit size with a hex prime, index for index.
 */
namespace dwo230R {
/// <summary>
/// Holds the state for both roles: prime and generator define the group, privateKey stays local,
/// and clientPublic and serverPublic hold the two exchanged values.
/// </summary>
internal abstract class DhKeyAgreement
{
    /// <summary>
    /// Bit length of the group, set by Initialize, by SetPrime (bytes × 8) or, in the curve
    /// subclass, from the peer key; it drives the size check, and divided by 8 it gives the length
    /// passed when padding output.
    /// </summary>
    protected internal int keySize;
    protected internal QxW prime = null;
    protected internal QxW generator = null;
    protected internal QxW privateKey = null;
    protected internal QxW sharedSecret = null;
    protected internal QxW clientPublic = null;
    protected internal QxW serverPublic = null;
    protected internal QxW reservedValue = null;
    /// <summary>
    /// Stays 0 unless Initialize runs with useNamedGroup or SetTlsCurve runs with storeGroupId;
    /// then it holds the caller's identifier, not a bit size.
    /// </summary>
    protected internal int groupId = 0;
    /// <summary>
    /// Hex strings parsed base 16, filled by the static constructor, which must assign them before
    /// building the arrays below because each array slot captures the reference present at that
    /// moment.
    /// </summary>
    public static string DefaultPrime1024;
    public static string NamedPrime2048;
    public static string NamedPrime3072;
    public static string NamedPrime4096;
    public static string NamedPrime6144;
    public static string NamedPrime8192;
    /// <summary>
    /// DefaultKeySizes[i] is the bit size of DefaultPrimes[i], and NamedKeySizes[i] pairs with
    /// NamedPrimes[i] the same way; Initialize relies on that pairing and on entry 0 being the
    /// prime it loads first.
    /// </summary>
    public static int[] DefaultKeySizes;
    public static string[] DefaultPrimes;
    public static int[] NamedKeySizes;
    public static string[] NamedPrimes;
    /// <summary>
    /// Each subclass decides which public field is its own and which is the peer's; the base class
    /// reaches those fields only through these four methods.
    /// </summary>
    public abstract byte[] GetPublicValue();
    public abstract void SetOwnPublicValue(QxW value);
    public abstract void SetPeerPublicValue(QxW value);
    public abstract void ComputeSharedSecret();
    public int GetGroupId()
    {
        int result = groupId;
        return result;
    }
    public byte[] GetGenerator()
    {
        byte[] result = generator.g();
        return result;
    }
    /// <summary>
    /// Replaces the generator that Initialize fixes at 2; it must be set before GenerateKeys, since
    /// the key pair is derived from the current generator and prime.
    /// </summary>
    public void SetGenerator(byte[] value)
    {
        generator = new QxW(1, value);
    }
    public byte[] GetPrime()
    {
        byte[] result = prime.g();
        return result;
    }
    /// <summary>
    /// Key size comes from the byte count, so a 256-byte array gives 2048 bits; any leading zero
    /// bytes in the array are counted too.
    /// </summary>
    public void SetPrime(byte[] value)
    {
        this.keySize = value.Length * 8;
        prime = new QxW(1, value);
    }
    public void GenerateKeys()
    {
        // The limit applies only while QaO.ebd is set: keySize 6144 then throws GRe, while 4096
        // passes; with the flag clear any size proceeds.
        bool allowed = !QaO.ebd || !(this.keySize > 4096);
        if (!allowed)
            throw new GRe("The DH key size should less than or equal to 4096 bits.");
        this.GenerateKeyPair(this.keySize);
    }
    /// <summary>
    /// Qsp.I returns a two-element array; element 0 is kept as the private key, and element 1 goes
    /// to the role-specific SetOwnPublicValue, so the same code fills clientPublic or serverPublic.
    /// When reached through GenerateKeys, bits is the current keySize.
    /// </summary>
    public virtual void GenerateKeyPair(int bits)
    {
        QxW[] pair = Qsp.I(generator, prime, bits);
        privateKey = pair[0];
        this.SetOwnPublicValue(pair[1]);
    }
    /// <summary>
    /// Wraps the bytes in the same (1, value) form used for prime and generator, then stores the
    /// result in whichever peer field the role uses.
    /// </summary>
    public virtual void SetPeerPublicKey(byte[] value)
    {
        QxW peerValue = new QxW(1, value);
        SetPeerPublicValue(peerValue);
    }
    /// <summary>
    /// Selects the group, fixes the generator at 2 and generates keys in one call, so any prime or
    /// generator set earlier is overwritten.
    /// </summary>
    public void Initialize(bool useSmallPrime, int requestedSize, bool useNamedGroup)
    {
        int[] sizes;
        string[] primes;
        int index;
        bool skip = !useNamedGroup;
        // With a named group, the incoming requestedSize is kept as groupId, and the value
        // compared against the size tables below is whatever Gae.v returns for it.
        if (!skip)
        {
            groupId = requestedSize;
            requestedSize = Gae.v(groupId);
        }
        generator = new QxW("2", 10);
        skip = !useSmallPrime;
        // The small prime takes precedence over both other options: keySize becomes 512 even when
        // useNamedGroup is true, though groupId keeps the value set above.
        if (!skip)
        {
            prime = new QxW("ADFD5C434D5AD94D0A7A5C58678D02AE6B1FE7887373951C5AD5C061B28B673E9B61883E77E148D214F2ACB0F753FDE39B33419D82B073F3E7A04D341A269C5B", 16);
            this.keySize = 512;
        }
        else
        {
            prime = new QxW(useNamedGroup ? NamedPrime2048 : DefaultPrime1024, 16);
            this.keySize = useNamedGroup ? 2048 : 1024;
            // Sizes at or below the starting prime keep it; requesting 1024 or 768 from the
            // default set stays at 1024.
            skip = requestedSize <= this.keySize;
            if (!skip)
            {
                sizes = useNamedGroup ? NamedKeySizes : DefaultKeySizes;
                primes = useNamedGroup ? NamedPrimes : DefaultPrimes;
                // Starts at 1 because entry 0 is already loaded. Example: in the default set, 3072
                // matches index 3; in the named set, it matches index 1. A size in neither table,
                // such as 5000, leaves the 1024- or 2048-bit prime in place without an error.
                for (index = 1; index < sizes.Length; index++)
                {
                    skip = !(requestedSize == sizes[index]);
                    if (!skip)
                    {
                        prime = new QxW(primes[index], 16);
                        this.keySize = sizes[index];
                        break;
                    }
                }
            }
        }
        // Runs the size check, so after 6144 or 8192 is selected this still throws when QaO.ebd is
        // set.
        this.GenerateKeys();
    }
    /// <summary>
    /// The secret is computed on the first request and then cached. Nothing clears sharedSecret, so
    /// a peer value set after that first call does not change later results.
    /// </summary>
    public virtual byte[] GetSharedSecret()
    {
        byte[] result;
        bool computed = !(sharedSecret == null);
        if (!computed)
        {
            ComputeSharedSecret();
        }
        result = sharedSecret.g();
        return result;
    }
    public virtual byte[] GetPaddedSharedSecret()
    {
        // Passes keySize / 8 as the length argument to QeQ.OT together with the unpadded secret,
        // for example 256 for a 2048-bit group.
        byte[] result = QeQ.OT(this.keySize / 8, this.GetSharedSecret());
        return result;
    }
    public int GetKeySize()
    {
        int result = this.keySize;
        return result;
    }
    public virtual byte[] GetPaddedPublicValue()
    {
        // Same length rule as the padded secret, applied to the role's own public value.
        byte[] result = QeQ.OT(this.keySize / 8, this.GetPublicValue());
        return result;
    }
    /// <summary>
    /// Client role: the own value lives in clientPublic and the peer's in serverPublic.
    /// </summary>
    sealed class ClientAgreement : DhKeyAgreement
    {
        public override byte[] GetPublicValue()
        {
            byte[] result = clientPublic.g();
            return result;
        }
        public override void SetOwnPublicValue(QxW value)
        {
            clientPublic = value;
        }
        public override void SetPeerPublicValue(QxW value)
        {
            serverPublic = value;
        }
        /// <summary>
        /// Combines the server's public value with the local private key under the current prime
        /// and generator. A CryptographicException from Qsp.R is rethrown inside GRe, the same type
        /// the size check throws.
        /// </summary>
        public override void ComputeSharedSecret()
        {
            try
            {
                sharedSecret = Qsp.R(serverPublic, privateKey, prime, generator);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new GRe(ex);
            }
        }
    }
    /// <summary>
    /// Mirror of ClientAgreement: the own value is in serverPublic and the peer's in clientPublic,
    /// so the two ends compute from opposite fields.
    /// </summary>
    sealed class ServerAgreement : DhKeyAgreement
    {
        public override byte[] GetPublicValue()
        {
            byte[] result = serverPublic.g();
            return result;
        }
        public override void SetOwnPublicValue(QxW value)
        {
            serverPublic = value;
        }
        public override void SetPeerPublicValue(QxW value)
        {
            clientPublic = value;
        }
        public override void ComputeSharedSecret()
        {
            try
            {
                sharedSecret = Qsp.R(clientPublic, privateKey, prime, generator);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new GRe(ex);
            }
        }
    }
    public static DhKeyAgreement CreateClient()
    {
        DhKeyAgreement result = new DhKeyAgreement.ClientAgreement();
        return result;
    }
    public static DhKeyAgreement CreateServer()
    {
        DhKeyAgreement result = new DhKeyAgreement.ServerAgreement();
        return result;
    }
    /// <summary>
    /// The returned subclass still carries the base fields, but it keeps its keys in its own Qee
    /// objects.
    /// </summary>
    public static DhKeyAgreement CreateEcdh()
    {
        DhKeyAgreement result = new EcdhKeyAgreement();
        return result;
    }
    /// <summary>
    /// Builds the lookup tables; the individual prime strings are assigned first because each array
    /// slot copies the reference held at assignment time.
    /// </summary>
    static DhKeyAgreement()
    {
        DefaultPrime1024 = "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF";
        NamedPrime2048 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B423861285C97FFFFFFFFFFFFFFFF";
        NamedPrime3072 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B66C62E37FFFFFFFFFFFFFFFF";
        NamedPrime4096 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E655F6AFFFFFFFFFFFFFFFF";
        NamedPrime6144 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA63BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538CD72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B045B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CD0E40E65FFFFFFFFFFFFFFFF";
        NamedPrime8192 = "FFFFFFFFFFFFFFFFADF85458A2BB4A9AAFDC5620273D3CF1D8B9C583CE2D3695A9E13641146433FBCC939DCE249B3EF97D2FE363630C75D8F681B202AEC4617AD3DF1ED5D5FD65612433F51F5F066ED0856365553DED1AF3B557135E7F57C935984F0C70E0E68B77E2A689DAF3EFE8721DF158A136ADE73530ACCA4F483A797ABC0AB182B324FB61D108A94BB2C8E3FBB96ADAB760D7F4681D4F42A3DE394DF4AE56EDE76372BB190B07A7C8EE0A6D709E02FCE1CDF7E2ECC03404CD28342F619172FE9CE98583FF8E4F1232EEF28183C3FE3B1B4C6FAD733BB5FCBC2EC22005C58EF1837D1683B2C6F34A26C1B2EFFA886B4238611FCFDCDE355B3B6519035BBC34F4DEF99C023861B46FC9D6E6C9077AD91D2691F7F7EE598CB0FAC186D91CAEFE130985139270B4130C93BC437944F4FD4452E2D74DD364F2E21E71F54BFF5CAE82AB9C9DF69EE86D2BC522363A0DABC521979B0DEADA1DBF9A42D5C4484E0ABCD06BFA53DDEF3C1B20EE3FD59D7C25E41D2B669E1EF16E6F52C3164DF4FB7930E9E4E58857B6AC7D5F42D69F6D187763CF1D5503400487F55BA57E31CC7A7135C886EFB4318AED6A1E012D9E6832A907600A918130C46DC778F971AD0038092999A333CB8B7A1A1DB93D7140003C2A4ECEA9F98D0ACC0A8291CDCEC97DCF8EC9B55A7F88A46B4DB5A851F44182E1C68A007E5E0DD9020BFD64B645036C7A4E677D2C38532A3A23BA4442CAF53EA63BB454329B7624C8917BDD64B1C0FD4CB38E8C334C701C3ACDAD0657FCCFEC719B1F5C3E4E46041F388147FB4CFDB477A52471F7A9A96910B855322EDB6340D8A00EF092350511E30ABEC1FFF9E3A26E7FB29F8C183023C3587E38DA0077D9B4763E4E4B94B2BBC194C6651E77CAF992EEAAC0232A281BF6B3A739C1226116820AE8DB5847A67CBEF9C9091B462D538CD72B03746AE77F5E62292C311562A846505DC82DB854338AE49F5235C95B91178CCF2DD5CACEF403EC9D1810C6272B045B3B71F9DC6B80D63FDD4A8E9ADB1E6962A69526D43161C1A41D570D7938DAD4A40E329CCFF46AAA36AD004CF600C8381E425A31D951AE64FDB23FCEC9509D43687FEB69EDD1CC5E0B8CC3BDF64B10EF86B63142A3AB8829555B2F747C932665CB2C0F1CC01BD70229388839D2AF05E454504AC78B7582822846C0BA35C35F5C59160CC046FD8251541FC68C9C86B022BB7099876A460E7451A8A93109703FEE1C217E6C3826E52C51AA691E0E423CFC99E9E31650C1217B624816CDAD9A95F9D5B8019488D9C0A0A1FE3075A577E23183F81D4A3F2FA4571EFC8CE0BA8A4FE8B6855DFE72B0A66EDED2FBABFBE58A30FAFABE1C5D71A87E2F741EF8C1FE86FEA6BBFDE530677F0D97D11D49F7A8443D0822E506A9F4614E011E2A94838FF88CD68C8BB7C5C6424CFFFFFFFFFFFFFFFF";
        DefaultKeySizes = new int[] { 1024, 1536, 2048, 3072, 4096, 6144, 8192 };
        string[] primeList = new string[7];
        primeList[0] = DefaultPrime1024;
        primeList[1] = "DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533";
        primeList[2] = "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF";
        primeList[3] = "D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB";
        primeList[4] = "DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B";
        primeList[5] = "E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413";
        primeList[6] = "D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B";
        DefaultPrimes = primeList;
        NamedKeySizes = new int[] { 2048, 3072, 4096, 6144, 8192 };
        // A fresh array is allocated before refilling, so DefaultPrimes keeps the seven-entry
        // array built above.
        primeList = new string[5];
        primeList[0] = NamedPrime2048;
        primeList[1] = NamedPrime3072;
        primeList[2] = NamedPrime4096;
        primeList[3] = NamedPrime6144;
        primeList[4] = NamedPrime8192;
        NamedPrimes = primeList;
    }
}

/// <summary>
/// Keeps its keys in two Qee objects. peerKey carries the curve number and the peer's public value,
/// and it must exist before key generation. ownKey is produced from the curve stored in peerKey.
/// </summary>
sealed class EcdhKeyAgreement : DhKeyAgreement
{
    private Qee ownKey = null;
    private Qee peerKey = null;
    /// <summary>
    /// When ownKey.VC() returns false, the stored fbi bytes are returned as they are; otherwise the
    /// value comes from ownKey.U(false).
    /// </summary>
    public override byte[] GetPublicValue()
    {
        byte[] result;
        bool encoded = !ownKey.VC();
        if (!encoded)
        {
            result = ownKey.fbi;
        }
        else
        {
            result = ownKey.U(false);
        }
        return result;
    }
    /// <summary>
    /// Returns the public value without the keySize-based length argument that the base class
    /// passes to QeQ.OT.
    /// </summary>
    public override byte[] GetPaddedPublicValue()
    {
        byte[] result = this.GetPublicValue();
        return result;
    }
    /// <summary>
    /// These three overrides do nothing. GenerateKeyPair, SetPeerPublicKey and GetSharedSecret are
    /// overridden here, so the base paths that call these methods are not taken.
    /// </summary>
    public override void SetOwnPublicValue(QxW value)
    {
    }
    public override void SetPeerPublicValue(QxW value)
    {
    }
    public override void ComputeSharedSecret()
    {
    }
    /// <summary>
    /// Ignores bits, since the key follows the curve stored in peerKey; SetCurve, SetTlsCurve or
    /// SetPeerParameters must run first, or peerKey is still null.
    /// </summary>
    public override void GenerateKeyPair(int bits)
    {
        GenerateOwnKey();
    }
    /// <summary>
    /// Not cached: each call passes ownKey and peerKey to QeQ.OE again, so a changed peer key shows
    /// up at once.
    /// </summary>
    public override byte[] GetSharedSecret()
    {
        byte[] result = QeQ.OE(ownKey, this.peerKey);
        return result;
    }
    public override byte[] GetPaddedSharedSecret()
    {
        byte[] result = this.GetSharedSecret();
        return result;
    }
    public void GenerateOwnKey()
    {
        ownKey = (Qee)QeQ.z(this.peerKey.fbk);
    }
    public void SetOwnKey(Qee key)
    {
        ownKey = key;
    }
    /// <summary>
    /// peerKey must already exist. If peerKey.VC() is false, the bytes are stored in fbi and
    /// keySize is their length in bits, so 65 bytes give 520. Otherwise they go to peerKey.M, and
    /// keySize comes from the length of peerKey.fbg, or is 0 when fbg is null.
    /// </summary>
    public override void SetPeerPublicKey(byte[] value)
    {
        bool encoded = !this.peerKey.VC();
        if (!encoded)
        {
            this.peerKey.fbi = value;
            this.keySize = value.Length * 8;
        }
        else
        {
            this.peerKey.M(value);
            this.keySize = this.peerKey.fbg == null ? 0 : this.peerKey.fbg.Length * 8;
        }
    }
    /// <summary>
    /// Creates peerKey on first use, passes the parameters to peerKey.Y with false, and then sets
    /// keySize to what peerKey.D() returns.
    /// </summary>
    public void SetPeerParameters(Qee parameters)
    {
        bool exists = !(this.peerKey == null);
        if (!exists)
        {
            this.peerKey = new Qee();
        }
        this.peerKey.Y(parameters, false);
        this.keySize = this.peerKey.D();
    }
    /// <summary>
    /// Creates peerKey if needed and stores the curve number in fbk, which GenerateOwnKey and
    /// GetTlsCurveId read later; the other peerKey contents are left as they were.
    /// </summary>
    public void SetCurve(int curve)
    {
        bool exists = !(this.peerKey == null);
        if (!exists)
        {
            this.peerKey = new Qee();
        }
        this.peerKey.fbk = curve;
    }
    /// <summary>
    /// Converts the id before storing anything, so an unknown id throws with the curve unchanged;
    /// groupId keeps the id as given, for example 29, not the internal 5.
    /// </summary>
    public void SetTlsCurve(int tlsCurveId, bool storeGroupId)
    {
        int curve = FromTlsCurveId(tlsCurveId);
        SetCurve(curve);
        bool skip = !storeGroupId;
        if (!skip)
        {
            groupId = tlsCurveId;
        }
    }
    public int GetTlsCurveId()
    {
        int result = ToTlsCurveId(this.peerKey.fbk);
        return result;
    }
    /// <summary>
    /// Two internal numbers share each of the last two results: 3 and 5 both give 29, and 4 and 6
    /// both give 30. Any other value throws GRe.
    /// </summary>
    public static int ToTlsCurveId(int curve)
    {
        int result;
        int value = curve;
        switch (value)
        {
            case 0:
                result = 23;
                break;
            case 1:
                result = 24;
                break;
            case 2:
                result = 25;
                break;
            case 3:
            case 5:
                result = 29;
                break;
            case 4:
            case 6:
                result = 30;
                break;
            default:
                throw new GRe("Unknown ECC curve algorithm.");
        }
        return result;
    }
    /// <summary>
    /// Reverses ToTlsCurveId only for 0, 1, 2, 5 and 6. Because 29 returns 5, curve 3 converted out
    /// as 29 comes back as 5. The listed ids 1–22, 65281 and 65282 fall through to the same
    /// exception as any other unknown value.
    /// </summary>
    public static int FromTlsCurveId(int tlsCurveId)
    {
        int result;
        int value = tlsCurveId;
        switch (value)
        {
            case 23:
                result = 0;
                break;
            case 24:
                result = 1;
                break;
            case 25:
                result = 2;
                break;
            case 29:
                result = 5;
                break;
            case 30:
                result = 6;
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 65281:
            case 65282:
            default:
                throw new GRe("Unknown TLS ECC curve id.");
        }
        return result;
    }
}
}
