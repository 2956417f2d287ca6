/*
 * Reads key and certificate containers and holds asymmetric key material: a password-protected
 * BCFKS store, a PKCS#7 certificate bundle, a signed structure with named certificates, and a text
 * reference to a key on a PKCS#11 token. Each Load decodes its bytes with AsnReader or Asn1Decoder
 * and turns certificates into CertificateEntry objects, whose KeyContainer is filled by KeyParser.
 * In BcfksKeyStore the password stored by Load is read by every DeriveKey call, so the MAC check
 * and all decryptions depend on Load setting it first. The RSA, DSA, EC and EdDSA data classes
 * share AsymmetricKeyData: callers set component fields, then Initialize checks them and builds
 * parameter objects through a key factory or the EC and Ed key classes below.
 */
using System;
using System.Collections;
using System.Security.Cryptography;

namespace QueryEngine
{
    /// <summary>
    /// Reads a BCFKS store in one pass. Load checks the outer structure, verifies the MAC, decrypts
    /// the body, and then ParseEntry fills Certificates and Keys. Certificate and PrivateKey are
    /// then taken from the first item of each list.
    /// </summary>
    internal sealed class BcfksKeyStore
    {
        public BcfksKeyStore()
        {
        }

        public LinkCollection Certificates = new LinkCollection();
        public LinkCollection Keys = new LinkCollection();
        /// <summary>
        /// Set by Load and read by DeriveKey for every derived key. It stays empty until Load runs
        /// with non-empty data.
        /// </summary>
        private string password = "";
        private string privateKeyAlgorithm = "";

        /// <summary>
        /// Keeps ByteConstants.M until a Load gets past decryption and entry parsing; after that it
        /// holds the raw input.
        /// </summary>
        public byte[] StoreData = ByteConstants.M;
        public CertificateEntry Certificate = null;

        public KeyContainer PrivateKey = null;

        /// <summary>
        /// Null or empty input returns at once with no state changed, so Certificate and PrivateKey
        /// stay null. The password c is stored before anything else because CalculateMac and
        /// DecryptData derive their keys from it.
        /// </summary>
        public void Load(byte[] b, string c)
        {
            if ((b == null) || (b.Length == 0))
            {
                return;
            }

            this.password = c;
            AsnReader qJ = new AsnReader(b);
            qJ.QF();
            // The top level must yield at least two elements: the encrypted store at index 0 and
            // the MAC block at index 1. Fewer raises code 447.
            if (qJ.Qm() < (2))
            {
                throw new CodecException(447, "No more data.");
            }

            qJ.oD(0).QF();
            // The encrypted store part must have exactly two elements: its protection algorithm
            // and the ciphertext.
            if (qJ.oD(0).Qm() != (2))
            {
                throw new CodecException(447, "No more data.");
            }

            AlgorithmIdentifier en = new AlgorithmIdentifier();
            en.E(qJ.oD(0).oD(0).t());

            string sn = en.l.i;
            // Only the PBES2 identifier is accepted for the store body. Its parameters (en.Y)
            // later feed DecryptData.
            if (!sn.Equals("1.2.840.113549.1.5.13"))
            {
                throw new CodecException("BCFKS KeyStore cannot recognize protection algorithm.");
            }

            qJ.oD(0).oD(1).QF();
            byte[] wn = qJ.oD(0).oD(1).QL();
            qJ.oD(1).QF();
            // The MAC block needs exactly three elements: the MAC algorithm identifier, the key
            // derivation identifier, and the expected MAC bytes (dn).
            if (qJ.oD(1).Qm() != (3))
            {
                throw new CodecException(447, "No more data.");
            }

            AlgorithmIdentifier yn = new AlgorithmIdentifier();
            yn.E(qJ.oD(1).oD(0).t());
            string an = yn.l.i;
            // yn is reused. The first identifier only supplies the MAC algorithm string an, and a
            // fresh object then holds the derivation parameters that CalculateMac reads.
            yn = new AlgorithmIdentifier();
            yn.E(qJ.oD(1).oD(1).t());
            qJ.oD(1).oD(2).QF();
            byte[] dn = qJ.oD(1).oD(2).QL();
            // The MAC is taken over the bep bytes of the encrypted store part and checked before
            // any decryption. A wrong password or altered data therefore stops here with the
            // corruption message rather than inside the cipher.
            byte[] fn = this.CalculateMac(qJ.oD(0).bep, an, yn);
            if (!AsciiBytes.ee(dn, fn))
            {
                throw new CodecException("BCFKS KeyStore corrupted: MAC calculation failed.");
            }

            // DecryptData returns null on any failure instead of throwing, which is why the null
            // check follows.
            byte[] gn = DecryptData(wn, "STORE_ENCRYPTION", en.Y);
            if (gn == null)
            {
                throw new CodecException("Decrypted failed.");
            }

            qJ = new AsnReader(gn);
            qJ.QF();
            int hn = qJ.oD(0).Z();
            string jn = AsciiBytes.ue(qJ.oD(2).QL());
            string kn = AsciiBytes.ue(qJ.oD(3).QL());
            // The decrypted body is read as a new structure. Its element at index 4 is the entry
            // list, and each entry goes to ParseEntry in order.
            qJ.oD(4).QF();
            for (int ln = 0; ln < qJ.oD(4).Qm(); ln++)
            {
                qJ.oD(4).oD(ln).QF();
                this.ParseEntry(qJ.oD(4).oD(ln));
            }

            // StoreData is set only after every entry has parsed, so a throw earlier leaves the
            // previous value in place.
            this.StoreData = b;
            // Certificates.M(0) is the first certificate of the first private-key entry, because
            // ParseEntry appends chains in entry order. An empty list ends in the generic error
            // below.
            this.Certificate = Certificates.u() == 0
                         ? null
                         : new CertificateEntry((CertificateChoice)Certificates.M(0));
            if (this.Certificate == null)
            {
                throw new CodecException("error");
            }

            this.PrivateKey = new KeyContainer();
            // Keys.M(0) is the string added by the first ParsePrivateKey call; the cast to string
            // relies on that.
            KeyParser.pv(this.PrivateKey, (string)this.Keys.M(0));
        }

        /// <summary>
        /// Entry layout by index: 0 is the type, 1 to 3 are further fields, 4 is the protected
        /// payload, and a sixth element is read only when the count is 6. Types 1 and 3 hold a
        /// private key with its certificate chain, types 2 and 4 a secret key; any other type
        /// throws.
        /// </summary>
        private void ParseEntry(AsnReader b)
        {
            int yn = b.oD(0).Z();
            string dn = AsciiBytes.uV(b.oD(1).QL());
            string vn = AsciiBytes.ue(b.oD(2).QL());
            string fn = AsciiBytes.ue(b.oD(3).QL());
            byte[] hn = b.oD(4).QL();
            string bn = "";
            if (b.Qm() == 6)
            {
                bn = AsciiBytes.uV(b.oD(5).QL());
            }

            if ((yn == 1) || (yn == 3))
            {
                AsnReader sn = new AsnReader(hn);
                sn.QF();
                sn.oD(0).QF();
                this.ParsePrivateKey(sn.oD(0));
                sn.oD(1).QF();
                // Every certificate of the chain is appended, so Certificates can grow across
                // several entries.
                for (int an = 0; an < sn.oD(1).Qm(); an++)
                {
                    CertificateChoice kn = new CertificateChoice();
                    kn.E(sn.oD(1).oD(an).t());
                    this.Certificates.Add(kn);
                }
            }
            else if ((yn == 2) || (yn == 4))
            {
                AsnReader xn = new AsnReader(hn);
                xn.QF();
                this.ParseSecretKey(xn);
            }
            else
            {
                throw new CodecException("BCFKS KeyStore unable to recover secret key: type not recognized");
            }
        }

        /// <summary>
        /// Checks the PBES2 identifier and decrypts with the SECRET_KEY_ENCRYPTION label. That
        /// label yields a key distinct from the store and private-key keys, even under one
        /// password.
        /// </summary>
        private void ParseSecretKey(AsnReader b)
        {
            AlgorithmIdentifier c = new AlgorithmIdentifier();
            c.E(b.oD(0).t());
            string bn = c.l.i;
            if (!bn.Equals("1.2.840.113549.1.5.13"))
            {
                throw new CodecException("BCFKS KeyStore cannot recognize protection algorithm.");
            }

            byte[] fn = b.oD(1).QL();
            byte[] hn = DecryptData(fn, "SECRET_KEY_ENCRYPTION", c.Y);
            AsnReader jn = new AsnReader(hn);
            jn.QV();
            string an = jn.oD(0).Qu();
            byte[] ln = jn.oD(1).QL();
        }

        /// <summary>
        /// Decrypts one private key with the PRIVATE_KEY_ENCRYPTION label and reads it with
        /// PrivateKeyInfoReader. It then records the key's algorithm and appends to Keys a string
        /// form built under the label "PRIVATE KEY".
        /// </summary>
        private void ParsePrivateKey(AsnReader b)
        {
            AlgorithmIdentifier c = new AlgorithmIdentifier();
            c.E(b.oD(0).t());
            string gn = c.l.i;
            if (!gn.Equals("1.2.840.113549.1.5.13"))
            {
                throw new CodecException("BCFKS KeyStore cannot recognize protection algorithm.");
            }

            byte[] kn = b.oD(1).QL();
            byte[] ln = DecryptData(kn, "PRIVATE_KEY_ENCRYPTION", c.Y);
            PrivateKeyInfoReader hs = new PrivateKeyInfoReader();
            hs.E(ln);
            this.privateKeyAlgorithm = hs.E.l.i;
            this.Keys.Add(AsciiBytes.uR(AsciiBytes.M(hs.q(), "PRIVATE KEY")));
        }

        /// <summary>
        /// Throws only when the derivation identifier is not PBKDF2. It returns null when the HMAC
        /// algorithm c is unsupported or any later step throws. Parameters are read as salt and
        /// iteration count, then either the PRF alone (three elements) or key length and PRF
        /// (four).
        /// </summary>
        private byte[] CalculateMac(byte[] b, string c, AlgorithmIdentifier d)
        {
            byte[] e = null;
            int f = 0;
            // h stays 0 when no key length is present, and that 0 is passed on to DeriveKey as the
            // length.
            int h = 0;
            AlgorithmIdentifier l = new AlgorithmIdentifier();
            if (!d.l.i.Equals("1.2.840.113549.1.5.12"))
            {
                throw new CodecException("BCFKS KeyStore: unrecognized MAC PBKD.");
            }

            AsnReader m = new AsnReader(d.Y.q());
            m.QV();
            e = m.oD(0).QL();
            f = m.oD(1).Z();
            if (m.Qm() == 3)
            {
                l.E(m.oD(2).t());
            }
            else if (m.Qm() == 4)
            {
                h = m.oD(2).Z();
                l.E(m.oD(3).t());
            }

            try
            {
                // Only the HMAC-SHA512 identifier is accepted as c. The key from the
                // INTEGRITY_CHECK label and the object made for "HMACSHA512" produce the MAC
                // through ComputeHash.
                if (!c.Equals("1.2.840.113549.2.11"))
                {
                    throw new CodecException("HMAC algorithm \"" + c + "\" is not supported.");
                }

                var o = AsymmetricKeys.O("HMACSHA512");
                AsymmetricKeys.y(o, this.DeriveKey("INTEGRITY_CHECK", e, f, h, l.l.i));
                return o.ComputeHash(b);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Decrypts one AES-CCM blob whose last o bytes are the tag. Defaults are key length 32 and
        /// tag length 12, replaced by values found in the PBES2 parameters. If the derivation part
        /// is not PBKDF2, the salt stays null and the iteration count 0; if the cipher part is not
        /// AES-CCM, the nonce m stays null.
        /// </summary>
        private byte[] DecryptData(byte[] b, string c, AttributeValue d)
        {
            byte[] e = null;
            int f = 0;
            int h = (32);
            AlgorithmIdentifier l = new AlgorithmIdentifier();
            byte[] m = null;
            int o = (12);
            AsnReader p = new AsnReader(d.q());
            p.QV();
            // First half of the PBES2 parameters: the derivation function with its salt, iteration
            // count, optional key length and PRF.
            if (p.oD(0).oD(0).Qu().Equals("1.2.840.113549.1.5.12"))
            {
                e = p.oD(0).oD(1).oD(0).QL();
                f = p.oD(0).oD(1).oD(1).Z();
                if (p.oD(0).oD(1).Qm() == 3)
                {
                    l.E(p.oD(0).oD(1).oD(2).t());
                }
                else if (p.oD(0).oD(1).Qm() == 4)
                {
                    h = p.oD(0).oD(1).oD(2).Z();
                    l.E(p.oD(0).oD(1).oD(3).t());
                }
            }

            // Second half: the cipher identifier with its nonce and tag length.
            if (p.oD(1).oD(0).Qu().Equals("2.16.840.1.101.3.4.1.47"))
            {
                m = p.oD(1).oD(1).oD(0).QL();
                o = p.oD(1).oD(1).oD(1).Z();
            }

            // The label c is mixed into the key, so each purpose gets its own key from the same
            // password.
            var q = this.DeriveKey(c, e, f, h, l.l.i);
            try
            {
                AuthenticatedCipher r = (AuthenticatedCipher)AsymmetricKeys.w("AES-CCM");
                // 8 * o gives the tag length in bits, e.g. o = 12 gives 96. The tag is copied from
                // the final o bytes, and only the first b.Length - o bytes go to
                // TransformFinalBlock. With a 100-byte blob and o = 12, bytes 88 to 99 are the tag
                // and bytes 0 to 87 the ciphertext.
                r.O(8 * o);
                byte[] t = new byte[o];
                SystemUtil.CopyArray(b, b.Length - o, t, 0, t.Length);
                CipherTransform v = r.A(q, m, null, t);
                return v.TransformFinalBlock(b, (0), b.Length - o);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Builds the derivation input as the UTF-16BE password followed by the UTF-16BE label b.
        /// It then derives with the salt c, iteration count d and length e that the callers read,
        /// under the PRF named by f. Only the HMAC-SHA512 and HMAC-SHA3-512 identifiers are
        /// handled; any other PRF, or any exception, gives null.
        /// </summary>
        private byte[] DeriveKey(string b, byte[] c, int d, int e, string f)
        {
            byte[] h = EncodeUtf16Be(this.password);
            byte[] l = EncodeUtf16Be(b);
            // Each encoded part carries its own two trailing zero bytes, so password and label are
            // separated by a zero char. Password "p" and label "X" give 00 70 00 00 00 58 00 00.
            // An empty password adds no bytes, so the input starts directly with the label.
            byte[] m = new byte[(h.Length + l.Length)];
            SystemUtil.CopyArray(h, (0), m, (0), h.Length);
            SystemUtil.CopyArray(l, (0), m, h.Length, l.Length);
            if (f.Equals("1.2.840.113549.2.11"))
            {
                try
                {
                    return AsymmetricKeys.d(d, "HMACSHA512", m,
                                c, e);
                }
                catch (Exception)
                {
                }
            }
            else if (f.Equals("2.16.840.1.101.3.4.2.16"))
            {
                try
                {
                    return AsymmetricKeys.d(d, "HMACSHA3_512", m,
                                c, e);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Writes each char as two bytes, high byte first, into an array two bytes longer than the
        /// text, so it ends with a zero char: "ab" becomes 00 61 00 62 00 00, and U+20AC gives 20
        /// AC. An empty string gives an empty array without that terminator, and a null string
        /// throws on Length.
        /// </summary>
        public static byte[] EncodeUtf16Be(string b)
        {
            if (b.Length > (0))
            {
                byte[] c = new byte[(b.Length + 1) * 2];
                for (int d = 0; d != b.Length; d++)
                {
                    c[d * 2] = (byte)(((int)b[d]) >> 8);
                    c[d * 2 + 1] = (byte)b[d];
                }

                return c;
            }

            return new byte[0];
        }
    }

    /// <summary>
    /// Reads a PKCS#7 blob through Asn1Decoder, keeps every certificate of its signed data, and
    /// exposes the first one as Certificate.
    /// </summary>
    internal sealed class Pkcs7Store
    {
        public Pkcs7Store()
        {
        }

        public LinkCollection Certificates = new LinkCollection();

        public byte[] Content = ByteConstants.M;
        public CertificateEntry Certificate = null;

        public void Load(byte[] b)
        {
            Asn1Decoder c = new Asn1Decoder();
            c.E(b);
            // Anything other than CmsSignedData is rejected with code 271.
            if (!(c.i.e is CmsSignedData))
            {
                throw new CodecException(271, "Blob is not a correct PKCS7 structure.");
            }

            CmsSignedData d = (CmsSignedData)c.i.e;
            for (int e = 0; e < d.j.i(); e++)
            {
                this.Certificates.Add(d.j.k(e));
            }

            KeyParser.yV(this.Certificates);
            this.Content = b;
            // Certificate is null when the signed data carries no certificates. Unlike in
            // BcfksKeyStore, that is not an error here.
            this.Certificate = this.Certificates.u() == 0
                           ? null
                           : new CertificateEntry((CertificateChoice)this.Certificates.M(0));
        }
    }

    /// <summary>
    /// Pairs a decoded certificate with a KeyContainer filled by KeyParser.pa from the
    /// certificate's x.k.h value. Both constructors run that fill, so Info is ready as soon as the
    /// object exists.
    /// </summary>
    internal sealed class CertificateEntry
    {
        public CertificateChoice Structure = null;

        public KeyContainer Info = null;

        public CertificateEntry(CertificateChoice b)
        {
            this.Structure = b;
            this.Info = new KeyContainer();
            KeyParser.pa(this.Info, this.Structure.x.k.h);
        }

        public CertificateEntry(byte[] b)
        {
            this.Structure = new CertificateChoice();
            this.Info = new KeyContainer();
            this.Structure.E(b);
            KeyParser.pa(this.Info, this.Structure.x.k.h);
        }

        /// <summary>
        /// Both constructors set Structure, so the ByteConstants.M branch is reached only if a
        /// caller later sets the public field to null.
        /// </summary>
        public byte[] GetEncoded()
        {
            byte[] b = this.Structure == null
                           ? ByteConstants.M
                           : this.Structure.M();
            return b;
        }
    }

    /// <summary>
    /// Splits a signed structure of three top-level parts. The first part's raw bytes are kept as
    /// EncodedBytes and its fields are parsed into names and lists; the third part becomes
    /// Signature.
    /// </summary>
    internal sealed class SignedDataInfo
    {
        public SignedDataInfo()
        {
        }

        public int Version;
        public string Algorithm;

        public string SubjectName;
        public string IssuerName;

        public string SerialNumber;
        public byte[] EncodedBytes;

        public byte[] Signature;
        public LinkCollection Certificates = new LinkCollection();

        public LinkCollection Names = new LinkCollection();

        public void Parse(byte[] b)
        {
            AsnReader c = new AsnReader(b);
            c.QV();
            AsnReader e = c.oD(0);
            this.EncodedBytes = e.t();
            // f walks the first part's elements. Optional elements advance it only when their W()
            // value matches, so later reads shift with what is present: without a version, the
            // algorithm is read at index 0 instead of 1.
            int f = 0;
            if (e.oD(f).W() == 2)
            {
                this.Version = e.oD(f++).n(0);
            }

            OidResolver h = new OidResolver();
            h.b(e.oD(f++).t(), 0);
            this.Algorithm = h.l.i;
            AlgorithmReader j = new AlgorithmReader();
            j.E(e.oD(f++).t());
            this.SubjectName = KeyParser.St(KeyParser.u(j));
            SignedAttributeReader k = new SignedAttributeReader();
            k.E(e.oD(f++).t());
            this.IssuerName = k.L();
            if (e.oD(f).W() == 23)
            {
                SignedAttributeReader l = new SignedAttributeReader();
                l.E(e.oD(f++).t());
                this.SerialNumber = l.L();
            }

            if (e.oD(f).W() == 48)
            {
                AsnReader m = e.oD(f++);
                // Each element adds one item to Certificates and one to Names. Both lists
                // therefore stay the same length, and index i of one belongs to index i of the
                // other.
                for (int o = 0; o < m.Qm(); o++)
                {
                    AsnReader p = m.oD(o);
                    byte[] r = p.oD(0).J(0);
                    this.Certificates.Add(r);
                    SignedAttributeReader s = new SignedAttributeReader(AsciiBytes.ue(p.oD(1).J(0)));
                    string t = s.L();
                    this.Names.Add(t);
                    if (p.Qm() > 2)
                    {
                        byte[] v = p.oD(2).J(0);
                    }
                }
            }

            if (e.oD(f).W() == 160)
            {
                byte[] x = e.oD(f++).J(0);
            }

            byte[] y = c.oD(1).J(0);
            this.Signature = c.oD(2).QA();
        }
    }

    /// <summary>
    /// Holds a reference to a key on a PKCS#11 token. Load turns a text made of a library path line
    /// and a "SECURITY KEY" block into an attribute table and a key holder. ToPemString writes the
    /// same table back in that text form.
    /// </summary>
    internal sealed class Pkcs11Store
    {
        public Pkcs11Store()
        {
        }

        public CertificateEntry Certificate = null;

        public KeyContainer KeyHolder = null;

        /// <summary>
        /// Keys are the PKCS11_* names written by Load. ToPemString casts each value back to the
        /// type it expects, so the stored value types must match.
        /// </summary>
        public System.Collections.Hashtable Attributes = new System.Collections.Hashtable();

        /// <summary>
        /// Line endings are normalized first so that "\r\n" and a lone "\r" both split at the first
        /// "\n". The text before it is the library path and the rest is the block. A text with no
        /// line break at all fails with code 202.
        /// </summary>
        public void Load(string b, string c)
        {
            try
            {
                b = b.Replace("\r\n", "\n").Replace("\r", "\n");
                int d = b.IndexOf("\n", System.StringComparison.Ordinal);
                if (d < (0))
                {
                    throw new CodecException(202, "Invalid PKCS#11 certificate store: PKCS#11 Cryptoki library missed.");
                }

                string e = AsciiBytes.rN(b, (0), d);
                string f = AsciiBytes.rN(b, d + ((1)), b.Length);
                byte[] h = KeyParser.GetPemBlockData(f, "SECURITY KEY");
                AsnReader i = new AsnReader(h);
                i.QV();
                // The block must decode to exactly 14 elements, stored in index order under the
                // keys below; ToPemString writes them back in the same order.
                if (i.Qm() != 14)
                {
                    throw new CodecException(202, "Invalid PKCS#11 certificate store");
                }

                StreamUtil.a(this.Attributes, "PKCS11_DLL_PATH", e);
                StreamUtil.a(this.Attributes, "PKCS11_SLOT_ID", i.oD(0).Z());
                StreamUtil.a(this.Attributes, "PKCS11_SLOT_DESC", i.oD(1).QL());
                StreamUtil.a(this.Attributes, "PKCS11_MANUFACTURER_ID", i.oD(2).QL());
                StreamUtil.a(this.Attributes, "PKCS11_HARDWARE_VERSION", i.oD(3).QL());
                StreamUtil.a(this.Attributes, "PKCS11_FIRMWARE_VERSION", i.oD(4).QL());
                StreamUtil.a(this.Attributes, "PKCS11_TOKEN_LABEL", i.oD(5).QL());
                StreamUtil.a(this.Attributes, "PKCS11_TOKEN_MANUFACTURER_ID", i.oD(6).QL());
                StreamUtil.a(this.Attributes, "PKCS11_TOKEN_MODEL", i.oD(7).QL());
                StreamUtil.a(this.Attributes, "PKCS11_SERIAL_NUMBER", i.oD(8).QL());
                string fs = AsciiBytes.uR(i.oD(9).QL());
                StreamUtil.a(this.Attributes, "PKCS11_PUBLIC_KEY_PEM", fs);
                StreamUtil.a(this.Attributes, "PKCS11_KEY_ID", i.oD(10).QL());
                StreamUtil.a(this.Attributes, "PKCS11_CERT_NAME", AsciiBytes.uV(i.oD(11).QL()));
                // Handles are converted and stored as ulong. This matches the ulong casts in
                // ToPemString, which writes them back as decimal text through ToString.
                StreamUtil.a(this.Attributes, "PKCS11_PRIVATE_KEY_HANDLE", (ulong)AsciiBytes.uB(AsciiBytes.uR(i.oD(12).QL())));
                StreamUtil.a(this.Attributes, "PKCS11_PUBLIC_KEY_HANDLE", (ulong)AsciiBytes.uB(AsciiBytes.uR(i.oD(13).QL())));
                // When the public-key field holds a certificate, the certificate's own
                // KeyContainer becomes KeyHolder, so both share one object. Otherwise the field is
                // parsed as a key into a new container.
                if (fs.StartsWith("-----BEGIN CERTIFICATE-----",
                                  System.StringComparison.Ordinal))
                {
                    this.Certificate = new CertificateEntry(AsciiBytes.Z(AsciiBytes.up(fs), "CERTIFICATE"));
                    this.KeyHolder = this.Certificate.Info;
                }
                else
                {
                    this.KeyHolder = new KeyContainer();
                    KeyParser.pv(this.KeyHolder, fs);
                }

                // The attribute table is shared with the key holder as a reference, so later
                // changes to Attributes are seen through bgo.
                this.KeyHolder.bgo = this.Attributes;
            }
            catch (Exception es)
            {
                // Every exception is rewrapped under code 202 with the inner message added,
                // including the code-202 exceptions thrown above.
                throw new CodecException(202, "Failed to parse PKCS11 certificate: " + CodecException.R(es));
            }
        }

        /// <summary>
        /// Needs a prior successful Load, because unboxing a missing attribute to int or ulong
        /// throws. Output is the library path, a newline, and the 14 values between "SECURITY KEY"
        /// header and footer lines, which is the form Load splits apart.
        /// </summary>
        public string ToPemString(string b)
        {
            string c = (string)StreamUtil.u(this.Attributes, "PKCS11_DLL_PATH");
            AsnReader d = new AsnReader();
            d.QD();
            d.oP((int)StreamUtil.u(this.Attributes, "PKCS11_SLOT_ID"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_SLOT_DESC"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_MANUFACTURER_ID"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_HARDWARE_VERSION"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_FIRMWARE_VERSION"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_TOKEN_LABEL"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_TOKEN_MANUFACTURER_ID"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_TOKEN_MODEL"));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_SERIAL_NUMBER"));
            d.oq(AsciiBytes.un((string)StreamUtil.u(this.Attributes, "PKCS11_PUBLIC_KEY_PEM")));
            d.oq((byte[])StreamUtil.u(this.Attributes, "PKCS11_KEY_ID"));
            d.oq(AsciiBytes.un((string)StreamUtil.u(this.Attributes, "PKCS11_CERT_NAME")));
            d.oq(AsciiBytes.un(((ulong)StreamUtil.u(this.Attributes, "PKCS11_PRIVATE_KEY_HANDLE")).ToString()));
            d.oq(AsciiBytes.un(((ulong)StreamUtil.u(this.Attributes, "PKCS11_PUBLIC_KEY_HANDLE")).ToString()));
            d.Qh();
            string e = c + "\n-----BEGIN SECURITY KEY-----\n" +
                        AsciiBytes.O(d.Qn()) +
                        "\n-----END SECURITY KEY-----";
            return e;
        }
    }

    /// <summary>
    /// Base for the key data classes. Subclasses fill their component fields, then their Initialize
    /// builds PublicParameters and PrivateParameters. KeyType tells the kinds apart and is set in
    /// each constructor, or for EdKeyData in Initialize.
    /// </summary>
    internal abstract class AsymmetricKeyData
    {
        protected AsymmetricKeyData()
        {
        }

        protected internal IPublicParameters PublicParameters = null;
        protected internal IPrivateParameters PrivateParameters = null;
        protected internal int KeyType = 0;

        public abstract int GetBitLength();

        public IPublicParameters GetPublicParameters()
        {
            IPublicParameters b = this.PublicParameters;
            return b;
        }

        public IPrivateParameters GetPrivateParameters()
        {
            IPrivateParameters b = this.PrivateParameters;
            return b;
        }

        public int GetKeyType()
        {
            int b = this.KeyType;
            return b;
        }

        /// <summary>
        /// A non-empty c selects IKeyFactory.c with both names; null or empty falls back to
        /// IKeyFactory.X with the algorithm name alone.
        /// </summary>
        protected internal static IKeyFactory CreateFactory(string b, string c)
        {
            IKeyFactory d;
            if (c != null && c.Length > (0))
            {
                d = IKeyFactory.c(b, c);
            }
            else
            {
                d = IKeyFactory.X(b);
            }

            return d;
        }
    }

    internal sealed class RsaKeyData : AsymmetricKeyData
    {
        public RsaKeyData()
        {
            this.KeyType = 1;
        }

        public BigIntegerValue Modulus = null;
        public BigIntegerValue PublicExponent = null;

        public BigIntegerValue PrivateExponent = null;
        public BigIntegerValue PrimeP = null;

        public BigIntegerValue PrimeQ = null;
        public BigIntegerValue ExponentP = null;

        public BigIntegerValue ExponentQ = null;
        public BigIntegerValue CrtCoefficient = null;

        /// <summary>
        /// Needs Modulus plus at least one exponent. With PublicExponent set, a modulus/exponent
        /// parameter object is built. With PrivateExponent set, it builds either a short form from
        /// modulus and private exponent or, when PublicExponent, PrimeP and PrimeQ are all present,
        /// the full eight-value form. Any factory failure becomes code 280 with a fixed message.
        /// </summary>
        public void Initialize(string b)
        {
            if (this.Modulus == null)
            {
                string c = "RSA key data contained no modulus.";
                throw new CodecException(280, c);
            }

            if (this.PublicExponent == null && this.PrivateExponent == null)
            {
                string d = "RSA key data contained no public or private values.";
                throw new CodecException(280, d);
            }

            try
            {
                IKeyFactory f = CreateFactory("RSA", b);
                if (this.PublicExponent != null)
                {
                    this.PrivateParameters = f.w(new EcPointParameters(this.Modulus, this.PublicExponent));
                }

                if (this.PrivateExponent != null)
                {
                    if (this.PublicExponent == null || this.PrimeP == null || this.PrimeQ == null)
                    {
                        this.PublicParameters = f.D(new RsaPublicParameters(this.Modulus, this.PrivateExponent));
                    }
                    else
                    {
                        // Missing CRT values are derived from PrivateExponent, PrimeP and PrimeQ
                        // and written back into the fields, so callers may supply only n, e, d, p
                        // and q. Values already given are used as they are.
                        if (this.ExponentP == null)
                        {
                            this.ExponentP = this.PrivateExponent.W(this.PrimeP.v(BigIntegerValue.aqh));
                        }

                        if (this.ExponentQ == null)
                        {
                            this.ExponentQ = this.PrivateExponent.W(this.PrimeQ.v(BigIntegerValue.aqh));
                        }

                        if (this.CrtCoefficient == null)
                        {
                            this.CrtCoefficient = this.PrimeQ.q(this.PrimeP);
                        }

                        this.PublicParameters = f.D(new RsaFullParameters(this.Modulus, this.PublicExponent, this.PrivateExponent, this.PrimeP, this.PrimeQ, this.ExponentP, this.ExponentQ,
                                            this.CrtCoefficient));
                    }
                }
            }
            catch (Exception)
            {
                string secure = "Could not validate RSA key data.";
                throw new CodecException(280, secure);
            }
        }

        public override int GetBitLength()
        {
            // Returns 0 when no modulus is set.
            int b = this.Modulus != null
                        ? this.Modulus.e()
                        : 0;
            return b;
        }
    }

    internal sealed class DsaKeyData : AsymmetricKeyData
    {
        public DsaKeyData()
        {
            base.KeyType = 2;
        }

        public BigIntegerValue PublicValue = null;
        public BigIntegerValue Prime = null;

        public BigIntegerValue SubPrime = null;
        public BigIntegerValue Generator = null;

        public BigIntegerValue PrivateValue = null;

        public void Initialize(string b)
        {
            // Requires Prime, SubPrime and Generator, plus at least one of the two key values.
            if (this.Prime == null || this.SubPrime == null || this.Generator == null)
            {
                string c = "DSA key data is missing one or more parameters.";
                throw new CodecException(280, c);
            }

            if (this.PrivateValue == null && this.PublicValue == null)
            {
                string d = "DSA key data contained no public or private values.";
                throw new CodecException(280, d);
            }

            // A missing PublicValue is computed from Generator, PrivateValue and Prime before the
            // factory runs. After this step PublicValue is never null, so the public branch below
            // always runs. This step sits outside the try, so its failures are not turned into
            // code 280.
            if (this.PublicValue == null)
            {
                this.PublicValue = this.Generator.N(this.PrivateValue, this.Prime);
            }

            try
            {
                IKeyFactory f = CreateFactory("DSA", b);
                if (this.PrivateValue != null)
                {
                    this.PrivateParameters = f.w(new eJ(this.PrivateValue, this.Prime, this.SubPrime, this.Generator));
                }

                if (this.PublicValue != null)
                {
                    this.PublicParameters = f.D(new eY(this.PublicValue, this.Prime, this.SubPrime, this.Generator));
                }
            }
            catch (Exception)
            {
                string q = "Could not validate DSA key data.";
                throw new CodecException(280, q);
            }
        }

        public override int GetBitLength()
        {
            // Returns 0 when no prime is set.
            int b = this.Prime != null
                        ? this.Prime.e()
                        : 0;
            return b;
        }
    }

    /// <summary>
    /// Holds one of the ids 3, 4, 5 or 6; any other value throws code 280, so every instance
    /// carries a checked id.
    /// </summary>
    internal sealed class EdAlgorithm
    {
        public EdAlgorithm(int b)
        {
            if (b != 3 && b != 4 && b != 5 && b != 6)
            {
                throw new CodecException(280, "Invalid EdDSA algorithm.");
            }

            this.algorithmId = b;
        }

        private int algorithmId;

        public int GetAlgorithmId()
        {
            int b = this.algorithmId;
            return b;
        }
    }

    internal sealed class EdKeyData : AsymmetricKeyData
    {
        public int Curve;
        public byte[] PrivateKeyBytes;

        public byte[] PublicKeyBytes;
        public string CurveName;

        public EdKeyData()
        {
        }

        /// <summary>
        /// Initialize runs at the end, so construction fails at once on bad data.
        /// </summary>
        public EdKeyData(int b, byte[] c, byte[] d, string f, string h)
        {
            this.Curve = b;
            this.PrivateKeyBytes = c;
            this.PublicKeyBytes = d;
            this.CurveName = f;
            this.Initialize(h);
        }

        public override int GetBitLength()
        {
            // Length is key bytes times 8, preferring the private key: a 32-byte key gives 256 and
            // a 57-byte key 456. With neither key set the result is 0.
            int b;
            if (this.PrivateParameters != null)
            {
                b = ((EdPrivateKey)this.PrivateParameters).GetKeyLength() * 8;
            }
            else
            {
                if (this.PublicParameters != null)
                {
                    b = ((EdPublicKey)this.PublicParameters).GetKeyLength() * 8;
                }
                else
                {
                    b = 0;
                }
            }

            return b;
        }

        /// <summary>
        /// KeyType is set here rather than in the constructors, so a parameterless instance reports
        /// 0 until Initialize runs. The EdAlgorithm check is outside the try, so an unknown Curve
        /// raises "Invalid EdDSA algorithm." instead of the validation message. The public key
        /// object also receives the private bytes and the curve name.
        /// </summary>
        public void Initialize(string b)
        {
            if (this.PublicKeyBytes == null && this.PrivateKeyBytes == null)
            {
                throw new CodecException("EdDsa key data contained no public or private values.");
            }

            this.KeyType = 4;
            EdAlgorithm c = new EdAlgorithm(this.Curve);
            try
            {
                if (this.PrivateKeyBytes != null)
                {
                    this.PrivateParameters = new EdPrivateKey(this.PrivateKeyBytes, c);
                }

                if (this.PublicKeyBytes != null)
                {
                    this.PublicParameters = new EdPublicKey(this.PublicKeyBytes, this.PrivateKeyBytes, this.CurveName, c);
                }
            }
            catch (Exception)
            {
                throw new CodecException(280, "Could not validate EdDSA key data.");
            }
        }

        /// <summary>
        /// Only ids 3 and 4 map to an identifier, the Ed25519 and Ed448 OIDs; every other id gives
        /// an empty string.
        /// </summary>
        public static string GetCurveOid(int b)
        {
            string c;
            if (b == 3)
            {
                c = "1.3.101.112";
            }
            else if (b == 4)
            {
                c = "1.3.101.113";
            }
            else
            {
                c = "";
            }

            return c;
        }
    }

    internal sealed class EcKeyData : AsymmetricKeyData
    {
        public EcKeyData()
        {
            this.KeyType = 3;
        }

        public BigIntegerValue PublicX = null;
        public BigIntegerValue PublicY = null;

        public BigIntegerValue PrivateValue = null;
        /// <summary>
        /// -1 means no curve has been chosen, and Initialize refuses to run with it.
        /// </summary>
        public int CurveId = -1;

        /// <summary>
        /// Needs a curve and either both public coordinates or the private value; a single
        /// coordinate counts as no public value. Curve name and parameters come from CurveId.
        /// Failures in any step, including an unknown curve, become code 280.
        /// </summary>
        public void Initialize(string b)
        {
            if (this.CurveId == -1)
            {
                string c = "EC key data contained no EC parameter.";
                throw new CodecException(280, c);
            }

            if ((this.PublicX == null || this.PublicY == null) && this.PrivateValue == null)
            {
                string d = "EC key data contained no public or private values.";
                throw new CodecException(280, d);
            }

            try
            {
                string f = EcDomainWriter.s(this.CurveId);
                EcCurveParameters q = GetCurveParameters(this.CurveId);
                if (this.PublicX != null && this.PublicY != null)
                {
                    this.PrivateParameters = new EcPublicKey(this.PublicX, this.PublicY, q, f);
                }

                if (this.PrivateValue != null)
                {
                    this.PublicParameters = new EcPrivateKey(this.PrivateValue, this.PublicX, this.PublicY, q, f);
                }
            }
            catch (Exception)
            {
                string q = "Could not validate EC key data.";
                throw new CodecException(280, q);
            }
        }

        public override int GetBitLength()
        {
            // Takes e() of PrivateValue, else e() of PublicX, else 0.
            int b;
            if (this.PrivateValue != null)
            {
                b = this.PrivateValue.e();
            }
            else
            {
                if (this.PublicX != null)
                {
                    b = this.PublicX.e();
                }
                else
                {
                    b = 0;
                }
            }

            return b;
        }

        /// <summary>
        /// Turns the CryptographicException from BuildCurveParameters into a CodecException with
        /// code 280 and the same message.
        /// </summary>
        public static EcCurveParameters GetCurveParameters(int b)
        {
            try
            {
                return BuildCurveParameters(b);
            }
            catch (CryptographicException e)
            {
                throw new CodecException(280, e.Message);
            }
        }

        /// <summary>
        /// Maps this class's curve ids to EcCurveRecord indices: 0, 1, 2 and 7 stay as they are, 8
        /// goes to 10, 9 to 12, and 10 to 14; any other id gives -1. A null record from
        /// EcCurveRecord.t throws a CryptographicException. The record's values are wrapped as
        /// BigIntegerValue and assembled into field, base point and curve parameter objects.
        /// </summary>
        public static EcCurveParameters BuildCurveParameters(int b)
        {
            int c = -((1));
            if (b == 0)
            {
                c = 0;
            }
            else if (b == 1)
            {
                c = 1;
            }
            else if (b == 2)
            {
                c = 2;
            }
            else if (b == 10)
            {
                c = 14;
            }
            else if (b == 9)
            {
                c = 12;
            }
            else if (b == 8)
            {
                c = 10;
            }
            else if (b == 7)
            {
                c = 7;
            }

            EcCurveRecord d = EcCurveRecord.t(c);
            if (d == null)
            {
                throw new CryptographicException("Error decoding key: Unsupported EC curve.");
            }

            EcFieldParameters f = new EcFieldParameters(new EcFieldIdentifier(new BigIntegerValue(1, d.aim)), new BigIntegerValue(1, d.aio), new BigIntegerValue(1, d.g), null);
            EcCurveParameters i = new EcCurveParameters(f, new EcPoint(new BigIntegerValue(1, d.aiq), new BigIntegerValue(1, d.L)), new BigIntegerValue(1, d.c),
                          d.air);
            return i;
        }

        /// <summary>
        /// Recognizes only the three nistp names through AsciiBytes.ey; any other name, or null,
        /// gives -1. Ids 7 to 10 have names in CurveIdToName but cannot be reached from a name
        /// here.
        /// </summary>
        public static int CurveNameToId(string b)
        {
            int c;
            if (b == null)
            {
                c = -((1));
            }
            else if (AsciiBytes.ey(b, "nistp256"))
            {
                c = 0;
            }
            else if (AsciiBytes.ey(b, "nistp384"))
            {
                c = 1;
            }
            else if (AsciiBytes.ey(b, "nistp521"))
            {
                c = 2;
            }
            else
            {
                c = -((1));
            }

            return c;
        }

        /// <summary>
        /// Names ids 0, 1, 2 and 7 to 10. Both -1 and any unlisted id give null.
        /// </summary>
        public static string CurveIdToName(int b)
        {
            string c, d;
            if (b == -((1)))
            {
                d = null;
            }
            else
            {
                c = null;
                if (b == 0)
                {
                    c = "nistp256";
                }
                else if (b == 1)
                {
                    c = "nistp384";
                }
                else if (b == 2)
                {
                    c = "nistp521";
                }
                else if (b == 7)
                {
                    c = "secp160k1";
                }
                else if (b == 8)
                {
                    c = "secp192k1";
                }
                else if (b == 9)
                {
                    c = "secp224k1";
                }
                else if (b == 10)
                {
                    c = "secp256k1";
                }

                d = c;
            }

            return d;
        }

        /// <summary>
        /// Rebuilds an EcCurveRecord from the parameters' values and takes d.M(), then reverses the
        /// mapping of BuildCurveParameters: 14 gives 10, 12 gives 9, 10 gives 8, and 0, 1, 2 and 7
        /// map to themselves. Null parameters or any other value give -1.
        /// </summary>
        public static int ParametersToCurveId(EcCurveParameters b)
        {
            int i;
            if (b == null)
            {
                i = -((1));
            }
            else
            {
                EcFieldIdentifier c = (EcFieldIdentifier)b.q().J();
                EcCurveRecord d = new EcCurveRecord(GetFieldBytes(c.k()), GetFieldBytes(b.q().i()), GetFieldBytes(b.q().q()), GetFieldBytes(b.B().u()), GetFieldBytes(b.B().d()), GetFieldBytes(b.L()),
                              b.q().O());
                int f = d.M();
                if (f == 0)
                {
                    i = 0;
                }
                else if (f == 1)
                {
                    i = 1;
                }
                else if (f == 2)
                {
                    i = 2;
                }
                else if (f == 14)
                {
                    i = 10;
                }
                else if (f == 12)
                {
                    i = 9;
                }
                else if (f == 10)
                {
                    i = 8;
                }
                else if (f == 7)
                {
                    i = 7;
                }
                else
                {
                    i = -((1));
                }
            }

            return i;
        }

        /// <summary>
        /// Passes null through, so missing values reach the EcCurveRecord constructor as null
        /// instead of throwing.
        /// </summary>
        protected internal static byte[] GetFieldBytes(BigIntegerValue b)
        {
            byte[] c;
            if (b == null)
            {
                c = null;
            }
            else
            {
                c = b.O();
            }

            return c;
        }
    }

    /// <summary>
    /// Stores a point with its curve parameters and name. GetEncoded writes the coordinates through
    /// an EcDomainWriter set up for curveName, then wraps that output together with the curve name
    /// in an ia object.
    /// </summary>
    internal sealed class EcPublicKey : IEcBaseKey, IPrivateParameters, IKeyBytesEncoder, IKeyEncoder
    {
        public EcPublicKey(BigIntegerValue b, BigIntegerValue c, EcCurveParameters d, string e)
        {
            this.point = new EcPoint(b, c);
            this.parameters = d;
            this.curveName = e;
        }

        private EcPoint point;

        private EcCurveParameters parameters;
        private string curveName;

        public EcPoint GetPoint()
        {
            EcPoint b = this.point;
            return b;
        }

        public byte[] GetEncoded()
        {
            EcDomainWriter b = new EcDomainWriter();
            b.u(this.curveName);
            b.m = EcDomainWriter.o(this.point.u().O(), b.f());
            b.aff = EcDomainWriter.o(this.point.d().O(), b.f());
            byte[] c = b.Q(false);
            ia d = new ia();
            d.g = this.curveName;
            d.f = c;
            byte[] e = d.q();
            byte[] f = e;
            return f;
        }

        public EcCurveParameters GetParameters()
        {
            EcCurveParameters b = this.parameters;
            return b;
        }

        /// <summary>
        /// Equality uses both coordinates and the curve name; the curve parameters object is not
        /// compared.
        /// </summary>
        public override bool Equals(object b)
        {
            if (!(b is EcPublicKey))
            {
                return false;
            }

            EcPublicKey c = (EcPublicKey)b;
            bool d = this.point.u().Equals(c.point.u()) && this.point.d().Equals(c.point.d()) &&
                     this.curveName.Equals(c.curveName);
            return d;
        }

        public override int GetHashCode()
        {
            int b = base.GetHashCode();
            return b;
        }
    }

    /// <summary>
    /// Keeps a private value with optional public coordinates, plus curve parameters and name, for
    /// encoding.
    /// </summary>
    internal sealed class EcPrivateKey : IEcPublicParameters, IPublicParameters, IKeyBytesEncoder, IKeyEncoder
    {
        public EcPrivateKey(BigIntegerValue b, BigIntegerValue d, BigIntegerValue e, EcCurveParameters f, string h)
        {
            this.PrivateValue = b;
            this.PublicX = d;
            this.PublicY = e;
            this.parameters = f;
            this.curveName = h;
        }

        private EcCurveParameters parameters;
        private string curveName;

        protected internal BigIntegerValue PrivateValue = null;
        protected internal BigIntegerValue PublicX = null;

        protected internal BigIntegerValue PublicY = null;

        public BigIntegerValue GetPrivateValue()
        {
            BigIntegerValue b = this.PrivateValue;
            return b;
        }

        public byte[] GetEncoded()
        {
            EcPrivateKeyWriter b = new EcPrivateKeyWriter();
            b.v = new EcDomainWriter();
            b.v.u(this.curveName);
            b.v.afe = EcDomainWriter.o(this.PrivateValue.O(), b.v.f());
            // Each public coordinate is written only when present, since EcKeyData may build this
            // object from a private value alone.
            if (this.PublicX != null)
            {
                b.v.m = EcDomainWriter.o(this.PublicX.O(), b.v.f());
            }
            if (this.PublicY != null)
            {
                b.v.aff = EcDomainWriter.o(this.PublicY.O(), b.v.f());
            }
            byte[] d = b.q();
            byte[] e = d;
            return e;
        }

        public EcCurveParameters GetParameters()
        {
            EcCurveParameters b = this.parameters;
            return b;
        }
    }

    /// <summary>
    /// GetEncoded pairs the raw key bytes with the identifier that GetCurveOid gives for the
    /// algorithm id.
    /// </summary>
    internal sealed class EdPrivateKey : IPrivateParameters, IKeyBytesEncoder
    {
        private byte[] keyBytes;
        private EdAlgorithm algorithm;

        public EdPrivateKey(byte[] b, EdAlgorithm c)
        {
            this.algorithm = c;
            this.keyBytes = b;
        }

        /// <summary>
        /// Null key bytes report length 0, which EdKeyData.GetBitLength turns into 0 bits.
        /// </summary>
        public int GetKeyLength()
        {
            int b = this.keyBytes == null
                        ? 0
                        : this.keyBytes.Length;
            return b;
        }

        public byte[] GetEncoded()
        {
            EdPrivateKeyWriter b = new EdPrivateKeyWriter();
            b.W = EdKeyData.GetCurveOid(this.algorithm.GetAlgorithmId());
            b.i = this.keyBytes;
            byte[] c = b.q();
            return c;
        }

        public EdAlgorithm GetAlgorithm()
        {
            EdAlgorithm b = this.algorithm;
            return b;
        }

        public byte[] GetKeyBytes()
        {
            byte[] b = this.keyBytes;
            return b;
        }

        /// <summary>
        /// Equality is by key bytes alone, so two keys with the same bytes but different algorithm
        /// ids compare equal.
        /// </summary>
        public override bool Equals(object b)
        {
            if (!(b is EdPrivateKey))
            {
                return false;
            }

            EdPrivateKey c = (EdPrivateKey)b;
            bool d = ByteBuilder.rr(this.GetKeyBytes(), c.GetKeyBytes());
            return d;
        }

        public override int GetHashCode()
        {
            int b = base.GetHashCode();
            return b;
        }
    }

    /// <summary>
    /// Carries the public bytes and, when known, the private bytes; GetEncoded passes both to the
    /// writer.
    /// </summary>
    internal sealed class EdPublicKey : IPublicParameters, IKeyBytesEncoder
    {
        public EdPublicKey(byte[] b, byte[] c, string d, EdAlgorithm e)
        {
            this.algorithm = e;
            this.publicKeyBytes = b;
            this.privateKeyBytes = c;
            this.curveName = d;
        }

        private byte[] publicKeyBytes;
        private byte[] privateKeyBytes;

        private string curveName;
        private EdAlgorithm algorithm;

        /// <summary>
        /// Counts only the public bytes; null gives 0.
        /// </summary>
        public int GetKeyLength()
        {
            int b = this.publicKeyBytes == null
                        ? 0
                        : this.publicKeyBytes.Length;
            return b;
        }

        public byte[] GetEncoded()
        {
            EdPublicKeyWriter b = new EdPublicKeyWriter();
            b.h = EdKeyData.GetCurveOid(this.algorithm.GetAlgorithmId());
            b.R = this.publicKeyBytes;
            b.H = this.privateKeyBytes;
            byte[] c = b.q();
            return c;
        }

        public byte[] GetKeyBytes()
        {
            byte[] b = this.publicKeyBytes;
            return b;
        }

        public EdAlgorithm GetAlgorithm()
        {
            EdAlgorithm b = this.algorithm;
            return b;
        }
    }
}
