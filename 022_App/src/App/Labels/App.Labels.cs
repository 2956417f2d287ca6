/*
 * Holds the helpers for a TLS record layer: a chainable text builder over StringBuilder, small
 * stream wrappers built on sU, a table of cipher suites with their key exchange, MAC and cipher
 * settings, and static helpers for byte concatenation, alert names and distinguished-name parsing.
 * Each CipherSuite static field registers itself during type initialization, so FilterSuites,
 * FindSuite and SelectSuite see every suite in the table. FindSuite hands out initialized clones,
 * but SelectSuite returns the registered instance itself. Call Initialize before using a suite's
 * cipher or MAC, then SetKeyAndIv and SetMacKey, and only then Encrypt, Decrypt or ComputeHash.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Security.Cryptography.X509Certificates;
namespace App.Labels
{
    /// <summary>
    /// Every append and insert returns this so calls can be chained. All reads go straight to the
    /// one StringBuilder, so out-of-range indexes throw as StringBuilder does.
    /// </summary>
    [DefaultMember("Item")]
    sealed class TextBuilder
    {
        StringBuilder builder;

        public int GetLength()
        {
            int _g1 = builder.Length;
            return _g1;
        }

        /// <summary>
        /// A shorter value cuts the text. A longer one pads with '\0' characters, as
        /// StringBuilder.Length does.
        /// </summary>
        public void SetLength(int v)
        {
            builder.Length = v;
        }

        public char GetItem(int i)
        {
            char _g1 = builder[i];
            return _g1;
        }

        /// <summary>
        /// Chains to the parameterless constructor first so that builder exists before Append runs.
        /// </summary>
        internal TextBuilder(String s) : this()
        {
            Append(s);
        }

        internal TextBuilder()
        {
            builder = new StringBuilder();
        }

        internal TextBuilder(int nCap)
        {
            builder = new StringBuilder(nCap);
        }

        /// <summary>
        /// Same effect as SetLength: an i beyond the current length grows the text with '\0' rather
        /// than leaving it alone.
        /// </summary>
        internal void Truncate(int i)
        {
            SetLength(i);
        }

        /// <summary>
        /// Appends the decimal text of the byte, so 65 adds "65", not a character. AppendBytes is
        /// the path that turns bytes into characters.
        /// </summary>
        public TextBuilder Append(byte ui8)
        {
            builder.Append(ui8);
            TextBuilder _g1 = this;
            return _g1;
        }

        /// <summary>
        /// Goes through ToString to the string overload, so a null argument throws
        /// NullReferenceException instead of appending nothing.
        /// </summary>
        public TextBuilder Append(object i)
        {
            TextBuilder _g1 = Append(i.ToString());
            return _g1;
        }

        /// <summary>
        /// Takes a snapshot of os's text before appending. Appending a builder to itself therefore
        /// doubles its text, and later changes to os don't show here.
        /// </summary>
        public TextBuilder Append(TextBuilder os)
        {
            TextBuilder _g1 = Append(os.GetText());
            return _g1;
        }

        public TextBuilder Append(byte[] data)
        {
            TextBuilder _g1 = AppendBytes(data, 0, data.Length);
            return _g1;
        }

        /// <summary>
        /// Appends whatever mT.F().GetChars yields for the slice of nLength bytes starting at
        /// nStart. The number of characters added is that result's length, not necessarily nLength.
        /// </summary>
        public TextBuilder AppendBytes(byte[] data, int nStart, int nLength)
        {
            builder.Append(mT.F().GetChars(data, nStart, nLength));
            TextBuilder _g1 = this;
            return _g1;
        }

        public TextBuilder Append(String s)
        {
            builder.Append(s);
            TextBuilder _g1 = this;
            return _g1;
        }

        public TextBuilder Append(char c)
        {
            builder.Append(c);
            TextBuilder _g1 = this;
            return _g1;
        }

        public TextBuilder AppendChars(char[] buffer, int nStart, int nLength)
        {
            builder.Append(buffer, nStart, nLength);
            TextBuilder _g1 = this;
            return _g1;
        }

        /// <summary>
        /// The second argument acts as an exclusive end index, because Remove receives nLength -
        /// nStart characters. On "abcdefg", RemoveRange(2, 5) deletes "cde" and leaves "abfg".
        /// nLength below nStart makes the count negative, and Remove then throws.
        /// </summary>
        public TextBuilder RemoveRange(int nStart, int nLength)
        {
            builder.Remove(nStart, nLength - nStart);
            TextBuilder _g1 = this;
            return _g1;
        }

        public char CharAt(int i)
        {
            char _g1 = builder[i];
            return _g1;
        }

        /// <summary>
        /// Builds a fresh string with GetText on every call and passes it to mT.oE.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] _g1 = mT.oE(GetText());
            return _g1;
        }

        public string GetText()
        {
            string _g1 = builder.ToString();
            return _g1;
        }

        /// <summary>
        /// Both arguments go straight to StringBuilder.ToString(start, length), so nStart + nLength
        /// past the end throws ArgumentOutOfRangeException.
        /// </summary>
        public string Substring(int nStart, int nLength)
        {
            string _g1 = builder.ToString(nStart, nLength);
            return _g1;
        }

        /// <summary>
        /// A null v inserts the four characters "null", so InsertText(0, null) on "ab" gives
        /// "nullab".
        /// </summary>
        public TextBuilder InsertText(int idx, string v)
        {
            TextBuilder result;
            if (v == null)
            {
                builder.Insert(idx, "null");
                result = this;
                return result;
            }
            builder.Insert(idx, v);
            result = this;
            return result;
        }

        /// <summary>
        /// Because arr is params, a call with no characters inserts nothing.
        /// </summary>
        public TextBuilder InsertChars(int index, params char[] arr)
        {
            builder.Insert(index, arr);
            TextBuilder _g1 = this;
            return _g1;
        }
    }

    /// <summary>
    /// Adds size, snapshot and reset on top of the J member inherited from sU. ToArray returns
    /// whatever sU's T() produces.
    /// </summary>
    sealed class ResettableBuffer : sU
    {
        public long GetSize()
        {
            long _g1 = J.Length;
            return _g1;
        }

        public byte[] ToArray()
        {
            byte[] _g1 = T();
            return _g1;
        }

        public void Reset()
        {
            // Rewinds before truncating, so the next write lands at offset 0 of an empty buffer
            // rather than past the old end.
            J.Position = 0; J.SetLength(0);
        }
    }

    /// <summary>
    /// MemoryStream wraps the caller's array without copying it, so later changes to a show through
    /// this stream. The (a, i, j) form exposes only the j bytes starting at index i.
    /// </summary>
    sealed class ByteArrayStream : sU
    {
        internal ByteArrayStream(byte[] a) : base(new MemoryStream(a))
        {
        }

        internal ByteArrayStream(byte[] a, int i, int j) : base(new MemoryStream(a, i, j))
        {
        }
    }

    sealed class FileBackedStream : sU
    {
        /// <summary>
        /// mstream.T() must yield a string here, since this binds to the path constructor below.
        /// </summary>
        internal FileBackedStream(Qn mstream) : this(mstream.T())
        {
        }

        /// <summary>
        /// Opens the file for reading only, while allowing other handles to read and write it at
        /// the same time.
        /// </summary>
        internal FileBackedStream(string fileName)
        {
            string path = fileName;
            try
            {
                J = Qn.w(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (IOException)
            {
                // An IOException is rethrown with its stack intact. Any other failure, such as
                // UnauthorizedAccessException or a bad path argument, is wrapped in a new
                // IOException with the same message, so callers need to catch only IOException.
                throw;
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// Only makes sy's two-object constructor reachable; it adds no members.
    /// </summary>
    sealed class ObjectPair : sy
    {
        public ObjectPair(object aa, object ab) : base(aa, ab)
        {
        }
    }

    /// <summary>
    /// Describes one cipher suite. The key exchange type (1 to 10) and macType (1 to 3) are integer
    /// codes whose meaning is fixed by GetKeyExchangeName, GetHashName and CreateMac. Instances are
    /// created only in this class's static fields and in Clone.
    /// </summary>
    sealed class CipherSuite
    {
        private string suiteName;
        private int suiteId;
        private int keyExchange;
        private int macType;
        private int versionPadding;
        private int verifyDataLength;
        private string cipherName;
        /// <summary>
        /// Stored in bytes (keyBits / 8), so 256 becomes 32 and the 40-bit export suites hold 5.
        /// Clone multiplies by 8 to rebuild the bit count.
        /// </summary>
        private int keyLength;
        private Rn mac;
        private byte[] macKey;
        private SymmetricAlgorithm cipher;
        /// <summary>
        /// encryptor and decryptor are created on first use and kept for the object's lifetime.
        /// </summary>
        private ICryptoTransform encryptor;
        private ICryptoTransform decryptor;
        /// <summary>
        /// Keyed by suite id. A later suite with the same id would replace the earlier entry.
        /// </summary>
        static Hashtable suitesById = new Hashtable();
        /// <summary>
        /// Holds every suite registered with bits 16 to 23 of its id clear. It is the pool for
        /// wildcard filtering and name lookup.
        /// </summary>
        static ss registeredSuites = new ss();
        /// <summary>
        /// GetInnerPad and GetOuterPad return the Tls-named arrays only when macType is 1, and the
        /// Ssl-named arrays for every other macType. The arrays are returned directly, not copied.
        /// </summary>
        public static byte[] InnerPadTls = { 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54 };
        public static byte[] InnerPadSsl = { 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54, 54 };
        public static byte[] OuterPadTls = { 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92 };
        public static byte[] OuterPadSsl = { 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92, 92 };
        /// <summary>
        /// Static initializers run in textual order, so suitesById and registeredSuites already
        /// exist when each of these constructors registers itself. Moving these lines above those
        /// two fields would make registration dereference null. The arguments are: name, wire id,
        /// key exchange type, macType, cipher name, key bits, version padding and verify data
        /// length.
        /// </summary>
        internal static CipherSuite DheRsaAes256CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12);
        internal static CipherSuite DheDssAes256CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12);
        internal static CipherSuite DheRsaAes256CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
        internal static CipherSuite DheDssAes256CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);
        internal static CipherSuite DheRsaAes128CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12);
        internal static CipherSuite DheDssAes128CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12);
        internal static CipherSuite DheRsaAes128CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
        internal static CipherSuite DheDssAes128CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);
        internal static CipherSuite DheRsa3desEdeCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
        internal static CipherSuite DheDss3desEdeCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);
        internal static CipherSuite DheRsaDesCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
        internal static CipherSuite DheDssDesCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
        internal static CipherSuite DheDssExportDes40CbcSha = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
        internal static CipherSuite DheRsaExportDes40CbcSha = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);
        internal static CipherSuite RsaAes256CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12);
        internal static CipherSuite DhAnonAes256CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12);
        internal static CipherSuite RsaAes256CbcSha = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
        internal static CipherSuite DhAnonAes256CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);
        internal static CipherSuite RsaAes128CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12);
        internal static CipherSuite DhAnonAes128CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12);
        internal static CipherSuite RsaAes128CbcSha = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
        internal static CipherSuite DhAnonAes128CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);
        internal static CipherSuite Rsa3desEdeCbcSha = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
        internal static CipherSuite DhAnon3desEdeCbcSha = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);
        internal static CipherSuite RsaDesCbcSha = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
        internal static CipherSuite DhAnonDesCbcSha = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
        internal static CipherSuite RsaExportDes40CbcSha = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
        /// <summary>
        /// This name and the one at DhAnonRc4128Md5 use lowercase "anon". FindByName compares
        /// exactly and MatchesName upper-cases the name, so the two lookups treat these names
        /// differently.
        /// </summary>
        internal static CipherSuite DhAnonExportDes40CbcSha = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);
        internal static CipherSuite RsaRc4128Md5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
        internal static CipherSuite RsaRc4128Sha = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
        internal static CipherSuite DhAnonRc4128Md5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);

        public CipherSuite(string name, int id, int exchange, int macAlgorithm, string algorithm, int keyBits, int padding, int verifyLength) : this(name, id, exchange, macAlgorithm, algorithm, keyBits, padding, verifyLength, true)
        {
        }

        /// <summary>
        /// Clone passes register as false so copies never overwrite the prototype in suitesById.
        /// Registered suites with an id such as 0x010080 go into suitesById only: FindSuite and
        /// SelectSuite can reach them, but FilterSuites' wildcard and FindByName cannot.
        /// </summary>
        public CipherSuite(string name, int id, int exchange, int macAlgorithm, string algorithm, int keyBits, int padding, int verifyLength, bool register)
        {
            suiteName = name;
            suiteId = id;
            keyExchange = exchange;
            macType = macAlgorithm;
            versionPadding = padding;
            verifyDataLength = verifyLength;
            cipherName = algorithm;
            keyLength = keyBits / 8;
            if (register)
            {
                suitesById[id] = this;
                if ((id & 0xff0000) == 0)
                {
                    registeredSuites.Add(this);
                }
            }
        }

        /// <summary>
        /// Until this runs, both cipher and mac are null, and every method that touches them
        /// throws. A cipherName for which RP.L returns null raises CryptographicException. A
        /// macType outside 1 to 3 leaves mac null, because CreateMac returns null for it.
        /// </summary>
        public void Initialize()
        {
            cipher = RP.L(cipherName);
            if (cipher == null)
            {
                throw new CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
            }
            RP.w(cipher, CipherMode.CBC);
            RP.H(cipher, PaddingMode.None);
            mac = this.CreateMac();
        }

        public string GetCipherName()
        {
            string _g1 = cipherName;
            return _g1;
        }

        public int GetMacSize()
        {
            // Integer division of RP.h(mac) by 8, so a value of 256 gives 32.
            int _g1 = RP.h(mac) / 8;
            return _g1;
        }

        public int GetBlockSize()
        {
            int _g1 = cipher.BlockSize;
            return _g1;
        }

        public int GetKeyLength()
        {
            int _g1 = keyLength;
            return _g1;
        }

        /// <summary>
        /// The choice depends on UsesSmallBlocks, which tests the key exchange type, not the
        /// cipher. Types 2, 6, 8 and 10 give 8 for "DES" and 16 for any other name. All other types
        /// return the key length in bytes, for example 32 for an AES-256 suite and 16 for RC4 128.
        /// </summary>
        public int GetIvLength()
        {
            int _g1;
            if (UsesSmallBlocks())
            {
                _g1 = cipherName.Equals("DES") ? 8 : 16;
            }
            else
            {
                _g1 = this.GetKeyLength();
            }
            return _g1;
        }

        /// <summary>
        /// Converts SymmetricAlgorithm.BlockSize from bits to bytes: 128-bit AES blocks give 16,
        /// and 64-bit DES blocks give 8.
        /// </summary>
        public int GetBlockSizeBytes()
        {
            int _g1 = GetBlockSize() / 8;
            return _g1;
        }

        public int GetKeyExchangeType()
        {
            int _g1 = keyExchange;
            return _g1;
        }

        /// <summary>
        /// Groups the ten codes into four names and returns null for any other value.
        /// </summary>
        public string GetKeyExchangeName()
        {
            string ret;
            switch (GetKeyExchangeType())
            {
                case 1:
                case 2:
                    ret = "RSA";
                    break;
                case 3:
                case 4:
                    ret = "DH";
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                    ret = "DH Ephemeral";
                    break;
                case 9:
                case 10:
                    ret = "DH Anonymous";
                    break;
                default:
                    ret = null;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// SymmetricAlgorithm.CreateEncryptor and CreateDecryptor capture the key and IV when
        /// called, and the transforms are cached. Call this before the first Encrypt or Decrypt,
        /// because a later call won't reach transforms that already exist.
        /// </summary>
        public void SetKeyAndIv(byte[] rgbKey, byte[] rgbIV)
        {
            RP.g(cipher, rgbIV);
            RP.N(cipher, rgbKey);
        }

        public void SetMacKey(byte[] c)
        {
            // macKey keeps the same array as c, so later changes to c also show in GetMacKey.
            RP.r(mac, c);
            macKey = c;
        }

        public byte[] GetMacKey()
        {
            byte[] _g1 = macKey;
            return _g1;
        }

        /// <summary>
        /// True only when cipher is a Pk. Before Initialize, cipher is null and the result is
        /// false.
        /// </summary>
        public bool IsNullCipher()
        {
            bool _g1 = cipher is Pk;
            return _g1;
        }

        /// <summary>
        /// Because one CBC transform is reused, chaining state carries over between TransformBlock
        /// calls: each buffer continues from the last ciphertext block of the previous one.
        /// </summary>
        public ICryptoTransform GetEncryptor()
        {
            ICryptoTransform ret;
            if (encryptor == null)
            {
                encryptor = cipher.CreateEncryptor();
            }
            ret = encryptor;
            return ret;
        }

        public ICryptoTransform GetDecryptor()
        {
            ICryptoTransform ret;
            if (decryptor == null)
            {
                decryptor = cipher.CreateDecryptor();
            }
            ret = decryptor;
            return ret;
        }

        public byte[] GetInnerPad()
        {
            byte[] _g1;
            if (macType == 1)
            {
                _g1 = InnerPadTls;
            }
            else
            {
                _g1 = InnerPadSsl;
            }
            return _g1;
        }

        public byte[] GetOuterPad()
        {
            byte[] _g1;
            if (macType == 1)
            {
                _g1 = OuterPadTls;
            }
            else
            {
                _g1 = OuterPadSsl;
            }
            return _g1;
        }

        public string GetHashName()
        {
            string ret;
            switch (macType)
            {
                case 1:
                    ret = "MD5";
                    break;
                case 2:
                    ret = "SHA1";
                    break;
                case 3:
                    ret = "SHA256";
                    break;
                default:
                    ret = null;
                    break;
            }
            return ret;
        }

        public byte[] ComputeHash(byte[] buffer)
        {
            byte[] _g1 = mac.ComputeHash(buffer);
            return _g1;
        }

        /// <summary>
        /// Works in place: output is the same array as buffer, so the caller's plaintext is
        /// overwritten and that array is returned. TransformBlock needs a whole number of input
        /// blocks, for example 32 bytes for AES's 16-byte block. The returned count isn't checked.
        /// </summary>
        public byte[] Encrypt(byte[] buffer)
        {
            ICryptoTransform transform = GetEncryptor();
            byte[] output = buffer;
            int count = transform.TransformBlock(buffer, 0, buffer.Length, output, 0);
            byte[] _g1 = output;
            return _g1;
        }

        /// <summary>
        /// Also in place, with the same whole-block rule and carried-over CBC state as Encrypt, so
        /// records must be decrypted in the order they were encrypted.
        /// </summary>
        public byte[] Decrypt(byte[] buffer)
        {
            ICryptoTransform transform = GetDecryptor();
            byte[] output = buffer;
            int count = transform.TransformBlock(buffer, 0, buffer.Length, output, 0);
            byte[] _g1 = output;
            return _g1;
        }

        public int GetSuiteId()
        {
            int _g1 = suiteId;
            return _g1;
        }

        public bool IsDhAnonymous()
        {
            bool _g1 = keyExchange == 9 || keyExchange == 10;
            return _g1;
        }

        /// <summary>
        /// Accepts types 1, 2, 4, 7 and 8, so the DHE_RSA suites (type 7) count here, while the
        /// DHE_DSS suites (type 5) count in IsDhKeyExchange. SelectSuite uses these two tests to
        /// pair suites with the certificate kind.
        /// </summary>
        public bool IsRsaKeyExchange()
        {
            bool _g1 = keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8;
            return _g1;
        }

        public bool IsDhKeyExchange()
        {
            bool _g1 = keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
            return _g1;
        }

        /// <summary>
        /// True for types 2, 6, 8 and 10, which are exactly the types of the export suites in the
        /// table. FilterSuites and SelectSuite drop these suites unless export is allowed.
        /// </summary>
        public bool UsesSmallBlocks()
        {
            bool _g1 = keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
            return _g1;
        }

        /// <summary>
        /// Tests whether ss contains this suite's upper-cased name, not the other way round. A list
        /// naming only TLS_RSA_WITH_AES_128_CBC_SHA256 therefore also matches the suite
        /// TLS_RSA_WITH_AES_128_CBC_SHA, and entries written in lowercase never match.
        /// </summary>
        public bool MatchesName(string ss)
        {
            bool _g1 = ss.IndexOf(ToString().ToUpper()) >= 0;
            return _g1;
        }

        /// <summary>
        /// Below version 0x303, a suite with macType 3 is refused. From 0x303 upward, every suite
        /// passes.
        /// </summary>
        public bool SupportsVersion(int version)
        {
            bool _g1;
            if (version >= 0x303)
            {
                _g1 = true;
            }
            else
            {
                _g1 = !(macType == 3);
            }
            return _g1;
        }

        /// <summary>
        /// Only exactly 0x303 returns versionPadding, which is 1 for every suite in the table. Any
        /// higher or lower version returns 0.
        /// </summary>
        public int GetPaddingForVersion(int version)
        {
            int _g1;
            if (version == 0x303)
            {
                _g1 = versionPadding;
            }
            else
            {
                _g1 = 0;
            }
            return _g1;
        }

        public int GetVerifyDataLength()
        {
            int _g1 = verifyDataLength;
            return _g1;
        }

        /// <summary>
        /// Returns suite ids, not suites. If names contains "*" anywhere, every registered suite is
        /// taken in registration order and the version check is skipped. Otherwise each entry of
        /// mT.T(names, ";", true) is looked up by exact name. Unknown entries are dropped, and so
        /// are suites failing SupportsVersion, such as a SHA256 suite at version 0x302. The export
        /// filter then removes suites that use small blocks, such as RsaExportDes40CbcSha, unless
        /// allowExport is true.
        /// </summary>
        public static int[] FilterSuites(string names, int version, bool allowExport)
        {
            var cSpecList = registeredSuites;
            if (names.IndexOf("*") == -1)
            {
                var arr = mT.T(names, ";", true);
                cSpecList = new ss();
                for (int index = 0; index < arr.Length; index++)
                {
                    CipherSuite suite = FindByName(arr[index]);
                    if (suite != null && suite.SupportsVersion(version))
                    {
                        cSpecList.Add(suite);
                    }
                }
            }
            if (!allowExport)
            {
                var arr = cSpecList;
                cSpecList = new ss();
                for (int index = 0; index < arr.r(); index++)
                {
                    CipherSuite suite = (CipherSuite)arr.a(index);
                    if (!suite.UsesSmallBlocks())
                    {
                        cSpecList.Add(suite);
                    }
                }
            }
            int[] data = new int[cSpecList.r()];
            for (int index = 0; index < data.Length; index++)
            {
                data[index] = ((CipherSuite)cSpecList.a(index)).suiteId;
            }
            int[] result = data;
            return result;
        }

        /// <summary>
        /// Returns null for an unknown id. Otherwise it returns a new, initialized copy with its
        /// own cipher, mac and transforms, so the copies never share CBC state or keys.
        /// </summary>
        public static CipherSuite FindSuite(int id)
        {
            CipherSuite found = (CipherSuite)suitesById[id];
            CipherSuite _g1;
            if (found != null)
            {
                _g1 = found.Clone();
            }
            else
            {
                _g1 = null;
            }
            return _g1;
        }

        /// <summary>
        /// Walks offered in the client's order and returns candidates.a(0) if r() is above zero,
        /// otherwise null. Ids missing from suitesById are skipped. Unlike FilterSuites, there is
        /// no version check. The result is the registered instance itself, not a clone, and this
        /// method doesn't initialize it.
        /// </summary>
        public static CipherSuite SelectSuite(int[] offered, sQ certificate, string allowedNames, bool excludeAnonymous, bool allowExport)
        {
            bool wildcard = allowedNames.IndexOf("*") >= 0;
            ss candidates = new ss();
            for (int index = 0; index < offered.Length; index++)
            {
                CipherSuite suite = (CipherSuite)suitesById[offered[index]];
                if (suite == null)
                {
                    continue;
                }
                if (!allowExport && suite.UsesSmallBlocks())
                {
                    continue;
                }
                if (!wildcard && !suite.MatchesName(allowedNames))
                {
                    continue;
                }
                // Non-anonymous suites, and anonymous ones when excludeAnonymous is true, are kept
                // only with a certificate: YL() of 1 pairs with IsRsaKeyExchange, and 2 pairs with
                // IsDhKeyExchange. Without a certificate these suites are skipped. Anonymous
                // suites with excludeAnonymous false skip the certificate test and are added
                // below.
                if (!suite.IsDhAnonymous() || excludeAnonymous)
                {
                    if (certificate != null)
                    {
                        if (certificate.YL() == 1 && suite.IsRsaKeyExchange())
                        {
                            candidates.Add(suite);
                        }
                        else if (certificate.YL() == 2 && suite.IsDhKeyExchange())
                        {
                            candidates.Add(suite);
                        }
                    }
                    continue;
                }
                candidates.Add(suite);
            }
            CipherSuite _g1;
            if (candidates.r() > 0)
            {
                _g1 = (CipherSuite)candidates.a(0);
            }
            else
            {
                _g1 = null;
            }
            return _g1;
        }

        /// <summary>
        /// This name is what MatchesName searches for and what FindByName compares against.
        /// </summary>
        public override string ToString()
        {
            string _g1 = suiteName;
            return _g1;
        }

        /// <summary>
        /// Multiplies keyLength by 8 to get back the key bit count. It calls Initialize right away,
        /// so it throws CryptographicException for an unsupported cipher name.
        /// </summary>
        public CipherSuite Clone()
        {
            var obj = new CipherSuite(suiteName, suiteId, keyExchange, macType, cipherName, keyLength * 8, versionPadding, verifyDataLength, false);
            obj.Initialize();
            CipherSuite _g1 = obj;
            return _g1;
        }

        /// <summary>
        /// Any macType other than 1, 2 or 3 yields null.
        /// </summary>
        private Rn CreateMac()
        {
            Rn ret;
            switch (macType)
            {
                case 1:
                    ret = new RG();
                    break;
                case 2:
                    ret = new RA();
                    break;
                case 3:
                    ret = new Re();
                    break;
                default:
                    ret = null;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Case-sensitive exact match that returns the first suite found. Ids excluded from
        /// registeredSuites are never found here.
        /// </summary>
        private static CipherSuite FindByName(string name)
        {
            for (int index = 0; index < registeredSuites.r(); index++)
            {
                CipherSuite suite = (CipherSuite)registeredSuites.a(index);
                if (name.Equals(suite.suiteName))
                {
                    return suite;
                }
            }
            return null;
        }
    }

    sealed class TlsUtilities
    {
        /// <summary>
        /// A null argument throws at its Length. Qk.J is called with offsets 0 and a.Length, so
        /// with 3- and 2-byte inputs the second array starts at index 3 of a 5-byte result.
        /// </summary>
        internal static byte[] ConcatTwo(byte[] a, byte[] b)
        {
            byte[] ret = new byte[a.Length + b.Length];
            Qk.J(a, 0, ret, 0, a.Length);
            Qk.J(b, 0, ret, a.Length, b.Length);
            byte[] _g1 = ret;
            return _g1;
        }

        /// <summary>
        /// Same scheme as ConcatTwo, with c placed at offset a.Length + b.Length.
        /// </summary>
        internal static byte[] ConcatThree(byte[] a, byte[] b, byte[] c)
        {
            byte[] ret = new byte[a.Length + b.Length + c.Length];
            Qk.J(a, 0, ret, 0, a.Length);
            Qk.J(b, 0, ret, a.Length, b.Length);
            Qk.J(c, 0, ret, a.Length + b.Length, c.Length);
            byte[] _g1 = ret;
            return _g1;
        }

        /// <summary>
        /// Any code not listed falls to the default string, so callers can't tell one unknown code
        /// from another.
        /// </summary>
        internal static string GetAlertName(int i)
        {
            string str;
            switch (i)
            {
                case 0:
                    str = "CLOSE_NOTIFY";
                    break;
                case 10:
                    str = "UNEXPECTED_MESSAGE";
                    break;
                case 20:
                    str = "BAD_RECORD_MAC";
                    break;
                case 21:
                    str = "DECRYPTION_FAILED";
                    break;
                case 22:
                    str = "RECORD_OVERFLOW";
                    break;
                case 30:
                    str = "DECOMPRESSION_FAILURE";
                    break;
                case 40:
                    str = "HANDSHAKE_FAILURE";
                    break;
                case 41:
                    str = "NO_CERTIFICATE_RESERVED";
                    break;
                case 42:
                    str = "BAD_CERTIFICATE";
                    break;
                case 43:
                    str = "UNSUPPORTED_CERTIFICATE";
                    break;
                case 44:
                    str = "CERTIFICATE_REVOKED";
                    break;
                case 45:
                    str = "CERTIFICATE_EXPIRED";
                    break;
                case 46:
                    str = "CERTIFICATE_UNKNOWN";
                    break;
                case 47:
                    str = "ILLEGAL_PARAMETER";
                    break;
                case 48:
                    str = "UNKNOWN_CA";
                    break;
                case 49:
                    str = "ACCESS_DENIED";
                    break;
                case 50:
                    str = "DECODE_ERROR";
                    break;
                case 51:
                    str = "DECRYPT_ERROR";
                    break;
                case 60:
                    str = "EXPORT_RESTRICTION_RESERVED";
                    break;
                case 70:
                    str = "PROTOCOL_VERSION";
                    break;
                case 71:
                    str = "INSUFFICIENT_SECURITY";
                    break;
                case 80:
                    str = "INTERNAL_ERROR";
                    break;
                case 90:
                    str = "USER_CANCELED";
                    break;
                case 100:
                    str = "NO_RENEGOTIATION";
                    break;
                default:
                    str = "UNKOWN_ALERT";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Accepts the inclusive range 20 to 23; every other byte returns false.
        /// </summary>
        internal static bool IsKnownRecordType(byte b)
        {
            bool ret;
            if (b >= 20 && b <= 23)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Convert.ToInt32 with base 16 throws FormatException on a non-hex character, such as the
        /// second character in "4g".
        /// </summary>
        internal static int ParseHex(string h)
        {
            int _g1 = Convert.ToInt32(h, 16);
            return _g1;
        }

        /// <summary>
        /// These characters can follow a backslash in SplitEscapedList and are then taken
        /// literally. Any other character after a backslash starts a two-digit hex escape.
        /// </summary>
        internal static bool IsSpecialChar(char c)
        {
            bool ret;
            switch (c)
            {
                case ',':
                case '=':
                case '+':
                case '<':
                case '>':
                case '#':
                case ':':
                case ';':
                case '\\':
                case '"':
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Splits on commas outside quotes and trims each part. For "CN=a\, b,O=c" the escaped
        /// comma is kept, giving "CN=a, b" and "O=c". "\41" adds 'A' once both hex digits are read.
        /// Inside quotes, commas don't split, a backslash makes the next character literal, and the
        /// quote marks themselves are dropped. Adjacent commas add empty entries. A trailing part
        /// is added only if it is non-empty before trimming, so trailing spaces add "".
        /// </summary>
        internal static ss SplitEscapedList(string dn)
        {
            string cur = "";
            ss ret = new ss();
            bool afterSpecialChar = false;
            bool inQuote = false;
            string hex = "";
            for (int i = 0; i < dn.Length; i++)
            {
                char c = dn[i];
                if (inQuote)
                {
                    if (afterSpecialChar)
                    {
                        cur += c;
                        afterSpecialChar = false;
                        continue;
                    }
                    if (c == '\\')
                    {
                        afterSpecialChar = true;
                        continue;
                    }
                    if (c == '"')
                    {
                        inQuote = false;
                    }
                    else
                    {
                        cur += c;
                    }
                }
                else
                {
                    if (afterSpecialChar)
                    {
                        if (IsSpecialChar(c))
                        {
                            cur += c;
                            afterSpecialChar = false;
                        }
                        else
                        {
                            // The first hex digit is only buffered. The second completes the pair,
                            // and the pair is decoded as one character.
                            if (hex.Length == 0)
                            {
                                hex += c;
                            }
                            else
                            {
                                hex += c;
                                cur += (object)(char)ParseHex(hex);
                                afterSpecialChar = false;
                            }
                        }
                    }
                    else if (c == ',')
                    {
                        ret.Add((object)cur.Trim());
                        cur = "";
                    }
                    else if (c == '\\')
                    {
                        afterSpecialChar = true;
                        hex = "";
                    }
                    else if (c == '"')
                    {
                        inQuote = true;
                    }
                    else
                    {
                        cur += (object)c;
                    }
                }
            }
            // Without this, the text after the last comma would be lost, since only a comma adds a
            // part inside the loop.
            if (cur.Length > 0)
            {
                ret.Add((object)cur.Trim());
            }
            var _g1 = ret;
            return _g1;
        }

        /// <summary>
        /// Each part is lowercased, so "CN=" and "cn=" both qualify. Only the first such part
        /// decides: the result is oH.p on s and mT.Z(one, 3). Later cn= parts are ignored, and the
        /// method returns false if there is none.
        /// </summary>
        internal static bool MatchesCommonName(string dn, string s)
        {
            var comp = SplitEscapedList(dn);
            for (int index = 0; index < comp.r(); index++)
            {
                var one = ((string)comp.a(index)).ToLower();
                if (one.StartsWith("cn="))
                {
                    bool _g1 = oH.p(s, mT.Z(one, 3), true);
                    return _g1;
                }
            }
            return false;
        }

        /// <summary>
        /// Converted once with mT.oS when the type initializes and shared by every caller.
        /// </summary>
        public static byte[] MasterSecretLabel = mT.oS("master secret");
        public static byte[] ClientFinishedLabel = mT.oS("client finished");
        public static byte[] ServerFinishedLabel = mT.oS("server finished");
        public static byte[] KeyExpansionLabel = mT.oS("key expansion");
        public static byte[] ClientWriteKeyLabel = mT.oS("client write key");
        public static byte[] ServerWriteKeyLabel = mT.oS("server write key");
        public static byte[] IvBlockLabel = mT.oS("IV block");
        public static byte[] ClientLabel = mT.oS("CLNT");
        public static byte[] ServerLabel = mT.oS("SRVR");
        public static uint ErrorCodeBase = 0x00000000;
        public static uint ErrorCodeLow = 0x800B0101;
        public static uint ErrorCodeHigh = 0x800B0109;
    }
}
