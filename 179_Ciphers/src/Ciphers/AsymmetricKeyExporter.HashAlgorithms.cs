/*
 * Maps algorithm names to hash objects, canonical names and encryption routines for the key
 * exporter, and pads big-endian integers. Each name lookup compares its input against a fixed
 * series of decoded constants and takes the first match, so the order of the branches decides the
 * result. NormalizeAlgorithmName turns free-form names into one canonical form, and
 * GetAlgorithmName maps a small integer kind to a name. ComputeHash derives a key and an IV from
 * the salt, passphrase and iteration count, then hands them to one of three cipher routines. All
 * methods are static and share no state.
 */
namespace Ciphers
{
    using System;
    using System.Security.Cryptography;

    internal sealed partial class AsymmetricKeyExporter
    {
        /// <summary>
        /// Returns a new hash object for a name. It checks seven branches in turn and throws on any
        /// name that none of them accepts.
        /// </summary>
        private static HashAlgorithm CreateHashAlgorithm(string name)
        {
            object algorithm;
            // Branches are tried from top to bottom and the first equal name wins. The third
            // branch accepts two different name constants, and both produce a Digest160Algorithm.
            if (PrimeSieve.StringEquals<string, string>(name, StringTable2.DecodeString(1617505088, typeof(ChaCha20Encryptor), 3), 396, 'Ɔ'))
            {
                algorithm = new Sha256Hash();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringTable2.DecodeString(1617507500, typeof(RenderStage), 6), 990, 'ϔ'))
            {
                algorithm = new BlockHashAlgorithm();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringTable2.DecodeString(1617507507, typeof(SignedPayload2), 6), 235, 'á')
                || PrimeSieve.StringEquals<string, string>(name, EncodedRecord.DecodeString(null, 2130590965, 8, 2), 219, 'Ñ'))
            {
                algorithm = new Digest160Algorithm();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringResolver.DecodeString(null, 7, null, 985242205), 83, 'Y'))
            {
                algorithm = new Sha256Algorithm();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringDecoder.DecodeString(657491321, typeof(TextHelpers.LayoutBlock256), 6), 1004, 'Ϧ'))
            {
                algorithm = new Sha384Hash();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, CertificateSlot.ResolveString(4L, 6, 417222672), 853, '\u035F'))
            {
                algorithm = new Sha512Managed();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringTable.DecodeString(1115144829, 4, null), 660, 'ʞ'))
            {
                algorithm = new Sha224Algorithm();
            }
            else
            {
                // An unknown name throws here rather than falling back to a default algorithm.
                throw new CryptographicException(Program.DecryptString(620696051, typeof(TripleDesTransform), 3, null));
            }
            return algorithm as HashAlgorithm;
        }

        /// <summary>
        /// Uses the same first-match lookup as CreateHashAlgorithm, but with its own set of five
        /// name constants. It has no branch that creates Sha256Hash or BlockHashAlgorithm.
        /// </summary>
        private static HashAlgorithm CreateKeyedHashAlgorithm(string name)
        {
            object algorithm;
            if (PrimeSieve.StringEquals<string, string>(name, StringDecoder.DecodeString(657491283, typeof(Decompressor), 4), 981, 'ϟ'))
            {
                algorithm = new Digest160Algorithm();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, Program.DecryptString(620699633, typeof(ByteBuffer2), 4, null), 1019, 'ϱ'))
            {
                algorithm = new Sha256Algorithm();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, StringTable.DecodeString(1115144807, 6, null), 1, '\u000B'))
            {
                algorithm = new Sha384Hash();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, ConfigWriter.DecodeString(1221375954, 7L, 1), 317, 'ķ'))
            {
                algorithm = new Sha512Managed();
            }
            else if (PrimeSieve.StringEquals<string, string>(name, Program.DecryptString(620697635, typeof(KeyBlobReader), 5, null), 473, 'Ǔ'))
            {
                algorithm = new Sha224Algorithm();
            }
            else
            {
                // Unlike the unkeyed lookup, this one passes the rejected name into the message
                // decode call instead of null.
                throw new CryptographicException(Program.DecryptString(620696051, typeof(RegistryNameType), 3, name));
            }
            return algorithm as HashAlgorithm;
        }

        /// <summary>
        /// Only kinds 0, 1 and 2 have names. Any other value, such as 3 or -1, throws a
        /// CryptographicException.
        /// </summary>
        private static string GetAlgorithmName(int kind)
        {
            object name;
            if (kind == 0)
            {
                name = Program.DecryptString(620699639, typeof(CertificateUtilities), 2, null);
            }
            else if (kind == 1)
            {
                name = StringTable.DecodeString(1115144801, 0, null);
            }
            else if (kind == 2)
            {
                name = ConfigWriter.DecodeString(1221375963, 6L, 8);
            }
            else
            {
                throw new CryptographicException(StringDecoder.DecodeString(657491233, typeof(RecordCodec), 2));
            }
            return name as string;
        }

        public static string NormalizeAlgorithmName(string name)
        {
            // A null or empty name returns a fixed default name instead of throwing.
            if (!(name != null && LengthHelper.GetLength<string>(name, 904, 929) > 0))
            {
                return StringTable2.DecodeString(1617507505, typeof(ProviderFactory.KeyParameters), 4);
            }

            // Matching uses this case-converted copy, but the fallback at the end returns the
            // caller's original string unchanged.
            string converted = (string)(object)BlowfishAlgorithm.ConvertCase<string>(name, 302, 348);

            // Each test is a substring search, so order matters. An input that contains tokens
            // from two groups gets the canonical name of the earlier group.
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, EncodedRecord.DecodeString(null, 2130590725, 8, 14), 792, '\u0302') >= 0)
            {
                return StringTable2.DecodeString(1617505091, typeof(TextHelpers.LayoutBlock72), 0);
            }
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, StringTable.DecodeString(1115148174, 6, null), 467, 'ǉ') >= 0)
            {
                return StringTable2.DecodeString(1617507503, typeof(IContainerOpener), 5);
            }
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, StringTable2.DecodeString(1617502825, typeof(PartialKeyLoader), 3), 106, 'p') >= 0
                || XteaCryptoTransform.IndexOfText<string, string>(converted, ContextHolder.DecodeString(110437483, 6, typeof(StreamCipher)), 892, '\u0366') >= 0)
            {
                return StringTable2.DecodeString(1617507504, typeof(AesCipher.CbcEncryptor), 5);
            }
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, StringTable2.DecodeString(1617502817, typeof(ChaCha20Decryptor), 4), 752, '˪') >= 0
                || XteaCryptoTransform.IndexOfText<string, string>(converted, ContextHolder.DecodeString(110438906, 8, typeof(SettingsForm)), 215, 'Í') >= 0)
            {
                return StringResolver.DecodeString(null, 6, null, 985242204);
            }
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, StringTable.DecodeString(1115148177, 2, null), 969, 'ϓ') >= 0
                || XteaCryptoTransform.IndexOfText<string, string>(converted, EncodedRecord.DecodeString(null, 2130590728, 3, 4), 523, 'ȑ') >= 0)
            {
                return StringDecoder.DecodeString(657491319, typeof(OutputFilter), 8);
            }
            if (XteaCryptoTransform.IndexOfText<string, string>(converted, StringTable2.DecodeString(1617502842, typeof(ConfigKeyType), 0), 295, 'Ľ') >= 0
                || XteaCryptoTransform.IndexOfText<string, string>(converted, CertificateSlot.ResolveString(6L, 7, 417222889), 268, 'Ė') >= 0)
            {
                return CertificateSlot.ResolveString(11L, 7, 417222673);
            }
            // These last two checks call string.IndexOf(string) directly, which compares using the
            // current culture, rather than going through the helper used above.
            if (converted.IndexOf(StringTable.DecodeString(1115148186, 0, name)) >= 0
                || converted.IndexOf(EncodedRecord.DecodeString(null, 2130590746, 7, 5)) >= 0)
            {
                return StringTable.DecodeString(1115144828, 5, null);
            }
            // When no token matches, the input passes through as given, so this method does not
            // reject unknown names.
            return name;
        }

        /// <summary>
        /// Despite the name, this method derives a key and an IV from the salt, the passphrase and
        /// the iteration count, then encrypts data with the cipher chosen by the algorithm name
        /// (CryptoUtil.DecryptBlock and SymmetricDecryptor.Decrypt encrypt despite their names).
        /// </summary>
        private static byte[] ComputeHash(byte[] data, string algorithm, byte[] salt, int iterations, string passphrase)
        {
            // Key size in bits. Any algorithm name not matched below keeps 40, which gives a
            // 5-byte key.
            int keyBits = 40;
            if (PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437475, 6, typeof(ControlActions)), 422, 'Ƭ'))
            {
                keyBits = 128;
            }
            else if (PrimeSieve.StringEquals<string, string>(algorithm, StringTable2.DecodeString(1617507476, typeof(BlowfishEncryptor), 8), 861, '\u0357'))
            {
                keyBits = 40;
            }
            else if (PrimeSieve.StringEquals<string, string>(algorithm, StringTable.DecodeString(1115145652, 6, algorithm), 597, 'ɟ'))
            {
                // 192 bits gives keyBits / 8 = 24 key bytes. The 128-bit branches give 16 bytes.
                keyBits = 192;
            }
            else if (PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437455, 0, typeof(AesCipher2)), 691, 'ʹ'))
            {
                keyBits = 128;
            }
            else if (PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437812, 5, typeof(ITokenProvider)), 144, '\u009A'))
            {
                keyBits = 128;
            }
            else if (PrimeSieve.StringEquals<string, string>(algorithm, ConfigWriter.DecodeString(1221375502, 8L, 4), 167, '\u00AD'))
            {
                keyBits = 40;
            }

            // The deriver receives the salt, a fixed decoded password constant, and the caller's
            // passphrase through SetSaltText. These setup calls run outside the try block, so any
            // exception they throw is not wrapped.
            KeyDeriver deriver = new KeyDeriver();
            deriver.SetSalt(salt);
            deriver.SetPassword(StringTable2.DecodeString(1617502818, typeof(EncodingResolver), 8));
            deriver.SetSaltText(passphrase);

            object result;
            try
            {
                // The key and the IV come from the same deriver, salt, passphrase and iteration
                // count, so all of these must match the values used later to decrypt the data.
                // The IV is always 8 bytes whatever the key length.
                byte[] key = (byte[])deriver.DeriveKeyBlock(iterations, keyBits / 8);
                byte[] iv = (byte[])deriver.DeriveKeyBlockFromSalt(iterations, 8);

                // The cipher is chosen by a second set of name comparisons, separate from the
                // key-size chain. A name therefore gets its intended key length only if it also
                // matches the right branch above.
                if (PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437472, 5, typeof(QueuedTraceListener)), 538, 'Ȑ')
                    || PrimeSieve.StringEquals<string, string>(algorithm, StringTable2.DecodeString(1617507485, typeof(TextHelpers.LayoutBlock48), 1), 575, 'ȵ'))
                {
                    // This branch passes only the key, so the derived IV goes unused here.
                    result = StringHelpers.Unsupported(data, key);
                }
                else if (PrimeSieve.StringEquals<string, string>(algorithm, StringTable.DecodeString(1115145655, 5, null), 720, '˚')
                    || PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437454, 1, typeof(BundleReader)), 44, '&'))
                {
                    result = CryptoUtil.DecryptBlock(data, key, iv);
                }
                else if (PrimeSieve.StringEquals<string, string>(algorithm, ContextHolder.DecodeString(110437815, 6, typeof(DsopHandler)), 604, 'ɖ')
                    || PrimeSieve.StringEquals<string, string>(algorithm, ConfigWriter.DecodeString(1221375500, 4L, 6), 526, 'Ȅ'))
                {
                    // Only this routine also receives keyBits, alongside the key and the IV.
                    result = SymmetricDecryptor.Decrypt(data, key, iv, keyBits);
                }
                else
                {
                    // An algorithm name with no matching encryption branch yields the shared
                    // empty buffer instead of throwing. Callers therefore have to treat an empty
                    // result as a failure.
                    result = SettingNode.EmptyBuffer;
                }
            }
            catch (Exception)
            {
                // Any failure during derivation or encryption is replaced by a TextCodecException
                // with code 271. The original exception is not attached, so its details are lost.
                throw new TextCodecException(271, CertificateSlot.ResolveString(10L, 4, 417222896));
            }
            return result as byte[];
        }

        /// <summary>
        /// Prepends a zero byte when the leading byte has its high bit set, so the big-endian bytes
        /// read as a non-negative two's-complement integer, as ASN.1 DER INTEGER encoding requires.
        /// For example, {0x80, 0x01} becomes {0x00, 0x80, 0x01}, while {0x7F, 0x01} is returned as
        /// the same array instance.
        /// </summary>
        private static byte[] PadWithSignByte(byte[] value)
        {
            // The array must hold at least one byte. An empty array throws
            // IndexOutOfRangeException here, and a null one throws NullReferenceException.
            if (value[0] < 128)
            {
                return value;
            }
            // A new byte array starts zeroed, so index 0 already holds the pad byte and only the
            // copy into offset 1 is needed.
            byte[] padded = new byte[value.Length + 1];
            GeneralHelpers.CopyArray(value, 0, padded, 1, value.Length);
            return padded;
        }
    }
}
