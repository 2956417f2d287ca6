/*
 * Turns key objects taken from an AlgorithmIdentifier into RSAParameters, DSAParameters or a
 * SignatureRequest, resizes their byte fields to fixed widths, and exports a key as a string
 * chosen by key kind. ToRsaParameters and ToDsaParameters drop whichever private or public part
 * the key reports as absent, then hand the rest to the matching Build method, which fills the
 * struct field by field and returns null when both parts are missing. NormalizeDsaKey and
 * NormalizeRsaKey work out a key size from one field and pass every field through ResizeBytes.
 * FormatTimestamp and MapAlgorithmCode are standalone helpers.
 */
using System;
using System.Security.Cryptography;

namespace Codec
{
    internal sealed partial class AlgorithmFactory
    {
        #region Methods

        /// <summary>
        /// Returns 22 when name matches any of the four decoded strings, and 19 for every other
        /// name, null included if EqualityChecker.Ⴀ accepts it.
        /// </summary>
        private static int MapAlgorithmCode(string name)
        {
            bool isIa5 = EqualityChecker.Ⴀ<string, string>(name, StringResolver.Decode(7, typeof(ControlAnchorer), 2007794968, name), 945, 969)
                || EqualityChecker.Ⴀ<string, string>(name, NumberHelper.Ⴅ(2, 8, 1108397774), 318, 326)
                || EqualityChecker.Ⴀ<string, string>(name, AssemblyLoader.DecodeString(127051686, 3, null), 373, 269)
                || EqualityChecker.Ⴀ<string, string>(name, ConstantLookup.Ⴍ(1, 824803661, 11), 181, 205);

            return isIa5 ? 22 : 19;
        }

        /// <summary>
        /// Both formatted strings are built before the check, so both format calls run on every
        /// call.
        /// </summary>
        public static string FormatTimestamp(DateTime time)
        {
            object shortForm = StreamWriter.JoinStrings<string, string>(
                time.ToString(StringResolver.Decode(5, typeof(CipherEncryptor2), 2007794907, null), (IFormatProvider)Block9.Ⴓ('ƣ', 478)),
                CollectionVisitor.DecodeString(1539193874, 9, 0, '\u0007'),
                801,
                835);

            object longForm = StreamWriter.JoinStrings<string, string>(
                time.ToString(CollectionVisitor.DecodeString(1539193918, 1, 6, 'à'), (IFormatProvider)Block9.Ⴓ('Ȅ', 633)),
                CollectionVisitor.DecodeString(1539193879, 12, 5, 'Å'),
                99,
                1);

            // A value of 2050 or more from Block296.Ⴅ for this time selects the long form;
            // anything lower selects the short form.
            if (Block296.Ⴅ(ref time, 653, 682) >= 2050)
            {
                return longForm as string;
            }

            return shortForm as string;
        }

        /// <summary>
        /// The public part is kept only when Block120.Ⴄ returns a positive count for key.ႥႠ(), and
        /// the private part only when key.ႳႼ() is true; if both are dropped, the result is null.
        /// </summary>
        public static object ToRsaParameters(AlgorithmIdentifier key)
        {
            object privateKey = (IRemoteReader)key.ႭႷ();
            IRemoteWriter publicKey = (IRemoteWriter)key.ႭႰ();

            if (!(Block120.Ⴄ<string>(key.ႥႠ(), 34, 49) > 0))
            {
                publicKey = null;
            }

            if (!key.ႳႼ())
            {
                privateKey = null;
            }

            return BuildRsaParameters(privateKey as IRemoteReader, publicKey);
        }

        /// <summary>
        /// The result is a boxed RSAParameters, so callers unbox it with a cast, as ExportKeyString
        /// does.
        /// </summary>
        public static object BuildRsaParameters(IRemoteReader privateKey, IRemoteWriter publicKey)
        {
            if (privateKey == null && publicKey == null)
            {
                return null;
            }

            RSAParameters parameters = default(RSAParameters);

            if (publicKey != null)
            {
                parameters.Modulus = ExtractBytes(publicKey.ႥႭ());
                parameters.Exponent = ExtractBytes(publicKey.WriteRemote());
            }

            // The private part is read second, so its Modulus replaces the one taken from the
            // public part.
            if (privateKey != null)
            {
                parameters.Modulus = ExtractBytes(privateKey.ႥႭ());
                parameters.D = ExtractBytes(privateKey.ReadRemote());

                // Exponent and the CRT fields are filled only for an IRemoteArchive; a plain
                // IRemoteReader with no public part leaves Exponent null.
                if (privateKey is IRemoteArchive)
                {
                    IRemoteArchive fullKey = (IRemoteArchive)privateKey;
                    parameters.Exponent = ExtractBytes(fullKey.OpenRemote());
                    parameters.P = ExtractBytes(fullKey.OpenLocal());
                    parameters.Q = ExtractBytes(fullKey.OpenCached());
                    parameters.DP = ExtractBytes(fullKey.OpenStream());
                    parameters.DQ = ExtractBytes(fullKey.OpenBuffered());
                    parameters.InverseQ = ExtractBytes(fullKey.OpenMapped());
                }
            }

            return parameters;
        }

        /// <summary>
        /// Uses the same keep-or-drop rules as ToRsaParameters, but on the DSA interfaces.
        /// </summary>
        public static object ToDsaParameters(AlgorithmIdentifier key)
        {
            object privateKey = (IFullArchive)key.ႭႷ();
            IArchiveWriter publicKey = (IArchiveWriter)key.ႭႰ();

            if (!(Block120.Ⴄ<string>(key.ႥႠ(), 403, 384) > 0))
            {
                publicKey = null;
            }

            if (!key.ႳႼ())
            {
                privateKey = null;
            }

            return BuildDsaParameters((IFullArchive)privateKey, publicKey);
        }

        public static object BuildDsaParameters(IFullArchive privateKey, IArchiveWriter publicKey)
        {
            if (privateKey == null && publicKey == null)
            {
                return null;
            }

            DSAParameters parameters = default(DSAParameters);
            object domain = null;

            if (publicKey != null)
            {
                parameters.Y = ExtractBytes(publicKey.OpenWriter());
                domain = publicKey.ႣႷ();
            }

            // When both parts are present, the domain comes from the private part, because it is
            // assigned last.
            if (privateKey != null)
            {
                parameters.X = ExtractBytes(privateKey.OpenEntries());
                domain = privateKey.ႣႷ();
            }

            // P, G and Q are filled only when the domain is an IRemoteCatalog; otherwise they stay
            // null.
            if (domain as IRemoteCatalog != null)
            {
                parameters.P = ExtractBytes((domain as IRemoteCatalog).ListRemote());
                parameters.G = ExtractBytes((domain as IRemoteCatalog).GetRemote());
                parameters.Q = ExtractBytes(((IRemoteCatalog)domain).FindRemote());
            }

            return parameters;
        }

        /// <summary>
        /// Builds a SignatureRequest in the same shape as the Build methods: the cursor supplies Ⴗ,
        /// the session supplies Ⴍ and Ⴓ, and the session's context replaces the cursor's.
        /// </summary>
        public static object ParseKeyBlob(IArchiveCursor cursor, IArchiveSession session)
        {
            if (cursor == null && session == null)
            {
                return null;
            }

            SignatureRequest request = new SignatureRequest();
            object context = null;

            if (cursor != null)
            {
                request.Ⴗ = ExtractBytes(cursor.NextCursor());
                context = cursor.ႣႼ();
            }

            if (session != null)
            {
                // BeginSession is called once for each field rather than being kept in a local.
                request.Ⴍ = ExtractBytes(session.BeginSession().ႭႭ());
                request.Ⴓ = ExtractBytes(session.BeginSession().ႭႨ());
                context = session.ႣႼ();
            }

            if ((SessionContext)context != null)
            {
                request.ff = SettingsLoaderBase.ResolveCode(context as SessionContext);

                // A code of -1 from ResolveCode means the context could not be mapped, and this
                // throws a DecodeException instead of returning a partial request.
                if (request.ff == -1)
                {
                    throw new DecodeException(280, AssemblyLoader.DecodeString(127051654, 7, null));
                }
            }

            return request;
        }

        public static void NormalizeDsaKey(ref DSAParameters key)
        {
            // Rounds P's bit length plus 8 down to a multiple of 64, which absorbs a leading sign
            // byte. For example, 129 bytes gives (1032+8)/64*64 = 1024 bits, and 127 bytes gives
            // (1016+8)/64*64 = 1024 bits, so both become 128 bytes. P must not be null.
            int keyBits = (key.P.Length * 8 + 8) / 64 * 64;

            key.Y = ResizeBytes(keyBits / 8, key.Y);
            key.G = ResizeBytes(keyBits / 8, key.G);
            key.P = ResizeBytes(keyBits / 8, key.P);

            int subgroupBits;
            // The subgroup width follows P's size: 160 bits below 2048, 224 bits from 2048 to
            // 3071, and 256 bits from 3072.
            if (keyBits >= 2048)
            {
                if (keyBits >= 3072)
                {
                    subgroupBits = 256;
                }
                else
                {
                    subgroupBits = 224;
                }
            }
            else
            {
                subgroupBits = 160;
            }

            key.Q = ResizeBytes(subgroupBits / 8, key.Q);
            key.X = ResizeBytes(subgroupBits / 8, key.X);
        }

        public static void NormalizeRsaKey(ref RSAParameters key)
        {
            if (key.Modulus == null)
            {
                return;
            }

            // Rounds the modulus length to the nearest multiple of 8 bytes, with a remainder of 4
            // or more rounding up. For example, 257 bytes becomes 256 (2048 bits), and 255 bytes
            // becomes 256. Exponent is left as it is.
            int keyBits = (key.Modulus.Length - key.Modulus.Length % 8 + (key.Modulus.Length % 8 < 4 ? 0 : 8)) * 8;

            key.Modulus = ResizeBytes(keyBits / 8, key.Modulus);
            key.D = ResizeBytes(keyBits / 8, key.D);
            // P, Q and the CRT values are sized to half the modulus length.
            key.P = ResizeBytes(keyBits / 16, key.P);
            key.Q = ResizeBytes(keyBits / 16, key.Q);
            key.DQ = ResizeBytes(keyBits / 16, key.DQ);
            key.InverseQ = ResizeBytes(keyBits / 16, key.InverseQ);
            key.DP = ResizeBytes(keyBits / 16, key.DP);
        }

        /// <summary>
        /// Fits a big-endian number into exactly length bytes. A shorter array gets zero bytes
        /// added in front, so {7,8} at length 4 becomes {0,0,7,8}. A longer array loses its leading
        /// bytes, so {1,2,3,4,5} at length 4 becomes {2,3,4,5}. Null input returns null, and an
        /// array already of the right length is returned as the same instance.
        /// </summary>
        public static byte[] ResizeBytes(int length, byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            int difference = length - data.Length;
            if (difference == 0)
            {
                return data;
            }

            byte[] result = new byte[data.Length + difference];
            // A negative difference means data is longer than length, so copying starts at offset
            // -difference and skips the extra leading bytes.
            if (difference <= 0)
            {
                SystemUtils.CopyArray(data, -difference, result, 0, result.Length);
            }
            else
            {
                SystemUtils.CopyArray(data, 0, result, difference, data.Length);
            }

            return result;
        }

        /// <summary>
        /// Key code 1 goes through the RSA path and code 2 through the DSA path, with flag passed
        /// on unchanged. A null key, any other code, or a null parameter object each give a fixed
        /// decoded string instead.
        /// </summary>
        public static string ExportKeyString(AlgorithmIdentifier key, bool flag)
        {
            object result;

            if (key == null)
            {
                result = StringResolver.Decode(6, typeof(ControlHelper), 2007796686, null);
            }
            else if (key.ႥႭ() == 1)
            {
                object rsa = ToRsaParameters(key);
                if (rsa != null)
                {
                    result = ႨႭ((RSAParameters)rsa, flag);
                }
                else
                {
                    result = StringResolver.Decode(7, typeof(HashPayload), 2007796687, null);
                }
            }
            else if (key.ႥႭ() == 2)
            {
                object dsa = ToDsaParameters(key);
                if (dsa != null)
                {
                    result = ToXmlDsa((DSAParameters)dsa, flag);
                }
                else
                {
                    result = StringResolver.Decode(2, typeof(BlockDecoder), 2007796682, null);
                }
            }
            else
            {
                result = StringResolver.Decode(2, typeof(ServiceNameReader), 2007796682, null);
            }

            return result as string;
        }

        #endregion
    }
}
