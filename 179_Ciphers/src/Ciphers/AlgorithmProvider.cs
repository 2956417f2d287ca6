/*
 * Acts as a named registry of cryptographic algorithms: it lists the names it offers and builds a
 * fresh algorithm object for a requested name. The constructor fills five name lists once. The Get
 * methods return those stored lists directly. Each Create method normalizes the requested name,
 * compares it in a fixed order against expected names, and returns a new instance from the first
 * branch that matches. A name matching no branch raises a CryptographicException. The Create
 * methods never read the lists, so what is advertised and what is accepted are kept separately.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using MelmeTro.core.j2cs;

namespace Ciphers
{
    /// <summary>
    /// Implements the AlgorithmRegistry overrides. The only state is the lists filled in the
    /// constructor, and nothing in this class changes them after that.
    /// </summary>
    internal sealed class AlgorithmProvider : AlgorithmRegistry
    {
        /// <summary>
        /// Backs both GetKeyedHashNames and GetRandomNumberGeneratorNames, so the two calls return
        /// the same list object.
        /// </summary>
        private IList keyedHashNames;
        /// <summary>
        /// Returned as-is by GetExtensions; holds two entries after construction.
        /// </summary>
        private IList extensions;
        /// <summary>
        /// Returned as-is by GetAliases; holds ten entries after construction.
        /// </summary>
        private IList aliases;
        /// <summary>
        /// Holds two lists: PendingItems is served as the hash names and ReadyItems as the
        /// symmetric names.
        /// </summary>
        private ReopenableFileStream.ListPair nameLists;

        /// <summary>
        /// Every list has to exist before the Add calls below, and each Get method returns one of
        /// them, so a new provider is complete once this constructor returns.
        /// </summary>
        public AlgorithmProvider()
        {
            // The pair is created before its PendingItems and ReadyItems slots are set, since
            // those slots are reached through it.
            nameLists = new ReopenableFileStream.ListPair();
            nameLists.PendingItems = new JavaVector();
            keyedHashNames = new JavaVector();
            nameLists.ReadyItems = new JavaVector();
            extensions = new JavaVector();
            aliases = new JavaVector();

            // Four entries, in this order, become the list returned by GetHashNames.
            nameLists.PendingItems.Add(CertificateSlot.ResolveString(11L, 0, 417225827));
            nameLists.PendingItems.Add(StringResolver.DecodeString(null, 7, null, 985240047));
            nameLists.PendingItems.Add(StringTable2.DecodeString(1617503636, typeof(AlternateSessionHandler), 7));
            nameLists.PendingItems.Add(SecureBlobLoader.DecodeString(7, 1889561012, '\u0011'));

            // Thirteen entries form the keyed-hash list, which is also what
            // GetRandomNumberGeneratorNames returns.
            keyedHashNames.Add(SecureBlobLoader.DecodeString(0, 1889561021, '^'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(6, 1889560896, 'U'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(2, 1889560911, 'û'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(7, 1889560916, 'L'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(8, 1889560914, 'O'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(8, 1889560936, '\u0084'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(5, 1889560946, 'Ô'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(3, 1889560958, '\u000F'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(5, 1889560833, 'æ'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(5, 1889560847, '('));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(6, 1889560850, '÷'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(0, 1889560862, '?'));
            keyedHashNames.Add(SecureBlobLoader.DecodeString(0, 1889560856, '\u0092'));

            // Seven entries become the list returned by GetSymmetricNames.
            nameLists.ReadyItems.Add(ConfigWriter.DecodeString(1221377522, 11L, 5));
            nameLists.ReadyItems.Add(CertificateSlot.ResolveString(0L, 2, 417225839));
            nameLists.ReadyItems.Add(StringResolver.DecodeString(null, 6, null, 985239952));
            nameLists.ReadyItems.Add(StringTable2.DecodeString(1617503726, typeof(AsymmetricKeyExporter), 7));
            nameLists.ReadyItems.Add(SecureBlobLoader.DecodeString(3, 1889560877, 'z'));
            nameLists.ReadyItems.Add(ConfigWriter.DecodeString(1221377515, 0L, 7));
            nameLists.ReadyItems.Add(CertificateSlot.ResolveString(8L, 5, 417225845));

            // Two entries for GetExtensions.
            extensions.Add(CertificateSlot.ResolveString(14L, 6, 417225798));
            extensions.Add(CertificateSlot.ResolveString(9L, 7, 417225805));

            // Ten entries for GetAliases.
            aliases.Add(CertificateSlot.ResolveString(9L, 7, 417225811));
            aliases.Add(CertificateSlot.ResolveString(12L, 2, 417225820));
            aliases.Add(CertificateSlot.ResolveString(10L, 0, 417225765));
            aliases.Add(CertificateSlot.ResolveString(3L, 6, 417225768));
            aliases.Add(CertificateSlot.ResolveString(14L, 8, 417225786));
            aliases.Add(CertificateSlot.ResolveString(5L, 5, 417225785));
            aliases.Add(CertificateSlot.ResolveString(5L, 0, 417225732));
            aliases.Add(CertificateSlot.ResolveString(4L, 3, 417225737));
            aliases.Add(CertificateSlot.ResolveString(6L, 6, 417225753));
            aliases.Add(CertificateSlot.ResolveString(1L, 1, 417225956));
        }

        /// <summary>
        /// Runs once per application domain, before the first instance is created or any static
        /// member is used, so the resolver is registered before any of the string lookups in the
        /// constructor or Create methods run.
        /// </summary>
        [SecuritySafeCritical]
        static AlgorithmProvider()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Builds the registry's name on each call rather than storing it in a field.
        /// </summary>
        public override string GetName()
        {
            return StringTable2.DecodeString(1617503665, typeof(ChainDecoder), 8);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so anything a caller adds or removes is seen
        /// by every later call and by other callers.
        /// </summary>
        public override IList GetHashNames()
        {
            return nameLists.PendingItems;
        }

        public override IList GetKeyedHashNames()
        {
            return keyedHashNames;
        }

        /// <summary>
        /// Delegates to GetKeyedHashNames, so random-generator names and keyed-hash names are one
        /// and the same list object.
        /// </summary>
        public override IList GetRandomNumberGeneratorNames()
        {
            return GetKeyedHashNames();
        }

        /// <summary>
        /// Returns the stored ReadyItems list without copying it, as with the other Get methods.
        /// </summary>
        public override IList GetSymmetricNames()
        {
            return nameLists.ReadyItems;
        }

        public override IList GetExtensions()
        {
            return extensions;
        }

        public override IList GetAliases()
        {
            return aliases;
        }

        /// <summary>
        /// Compares against four names in turn and returns a new object from the first match. A
        /// later branch is reached only when every earlier comparison fails.
        /// </summary>
        public override AsymmetricAlgorithm CreateAsymmetric(string name)
        {
            // Every comparison below uses this normalized key. The thrown message further down
            // still uses the caller's original name.
            string key = CipherHelpers.NormalizeName<string>(name, 818, 797);
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(2L, 1, 417225826), 901, 'Ώ'))
            {
                return new Pkcs1RsaProvider();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringResolver.DecodeString(null, 1, null, 985240041), 258, 'Ĉ'))
            {
                return new ManagedDsa();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringTable2.DecodeString(1617503632, typeof(CertificateHelper), 3), 7, '\r'))
            {
                return new ManagedRsa();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(0, 1889561011, '÷'), 705, 'ˋ'))
            {
                return new CngRsaCipher();
            }
            // Reached when none of the four comparisons match. The message is a prefix, the
            // unmodified name, then a suffix, so a request for "foo" yields prefix + "foo" +
            // suffix.
            throw new CryptographicException(ConfigWriter.DecodeString(1221377436, 15L, 3) + name + StringDecoder.DecodeString(657492036, typeof(Program), 2));
        }

        /// <summary>
        /// Tests the key against sixteen groups of names, several of which accept two or three
        /// alternatives joined by ||. The first group that matches decides the returned type, so
        /// reordering the groups changes the result for any name that two groups would both accept.
        /// </summary>
        public override HashAlgorithm CreateHash(string name)
        {
            // Normalized once here and reused by every branch. The two numeric arguments differ
            // from those in the other Create methods.
            string key = CipherHelpers.NormalizeName<string>(name, 729, 758);
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(3, 1889561022, '='), 679, 'ʭ')
                || PrimeSieve.StringEquals<string, string>(key, StringTable2.DecodeString(1617503740, typeof(MelmeTro.core.j2cs.Constant), 6), 482, 'Ǩ'))
            {
                return new Digest160Algorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(7, 1889560845, '\u008B'), 400, 'ƚ'))
            {
                return new Sha256Hash();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(0, 1889560852, '\u008D'), 347, 'ő'))
            {
                return new Md5Algorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(7, 1889560857, '²'), 291, 'ĩ'))
            {
                return new BlockHashAlgorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(8, 1889560848, '¼'), 58, '0'))
            {
                return new CompositeHashAlgorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(8, 1889560949, 'o'), 793, '\u0313')
                || PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(4, 1889560832, '¡'), 563, 'ȹ'))
            {
                return new Sha224Algorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(3, 1889560901, 'È'), 808, '\u0322')
                || PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(2, 1889560911, 'º'), 429, 'Ƨ'))
            {
                return new Sha256Algorithm();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(6, 1889560917, '°'), 366, 'Ť')
                || PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(1, 1889560923, 'i'), 120, 'r'))
            {
                return new Sha384Hash();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(0, 1889560928, '\u008D'), 536, 'Ȓ')
                || PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(6, 1889560945, '\u001D'), 239, 'å'))
            {
                return new Sha512Managed();
            }
            if (PrimeSieve.StringEquals<string, string>(key, ConfigWriter.DecodeString(1221377457, 4L, 5), 393, 'ƃ')
                || PrimeSieve.StringEquals<string, string>(key, StringDecoder.DecodeString(657492052, typeof(TypeRefC), 5), 265, 'ă'))
            {
                return new Sha224Core();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringDecoder.DecodeString(657492004, typeof(ConfigStore), 3), 481, 'ǫ')
                || PrimeSieve.StringEquals<string, string>(key, StringTable2.DecodeString(1617503735, typeof(CipherState), 5), 500, 'Ǿ'))
            {
                return new Sha256Core();
            }
            // One of the three alternatives here is built by a call that also receives the
            // caller's raw name, so that expected value is produced again on every request that
            // gets this far.
            if (PrimeSieve.StringEquals<string, string>(key, StringTable2.DecodeString(1617503682, typeof(BufferedCodec), 6), 821, '\u033F')
                || PrimeSieve.StringEquals<string, string>(key, Program.DecryptString(620696739, typeof(ResolverMarker), 8, name), 29, '\u0017')
                || PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(1L, 4, 417225963), 904, '\u0382'))
            {
                return new Sha1Managed();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(3L, 8, 417225983), 545, 'ȫ')
                || PrimeSieve.StringEquals<string, string>(key, ContextHolder.DecodeString(110439991, 3, typeof(PrimeSieve)), 657, 'ʛ'))
            {
                return new Sha224Provider();
            }
            if (PrimeSieve.StringEquals<string, string>(key, ContextHolder.DecodeString(110439975, 8, typeof(ChaCha20Encryptor)), 949, 'ο')
                || PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(3, 1889560882, '\u009E'), 1002, 'Ϡ'))
            {
                return new Sha256Provider();
            }
            // These last two groups test with string.Equals, which is ordinal and case-sensitive,
            // instead of the PrimeSieve.StringEquals helper used above. One expected value in each
            // group is built with the raw name passed in.
            if (key.Equals(SecureBlobLoader.DecodeString(5, 1889560771, '©'))
                || key.Equals(StringTable.DecodeString(1115147839, 4, name)))
            {
                return new Sha384Provider();
            }
            if (key.Equals(StringTable.DecodeString(1115147824, 6, name))
                || key.Equals(StringResolver.DecodeString(null, 2, null, 985239962)))
            {
                return new Keccak512();
            }
            // Reached only after all sixteen groups fail. As in the other Create methods, the
            // message embeds the original name, not the normalized key.
            throw new CryptographicException(string.Concat(StringTable2.DecodeString(1617503710, typeof(EncryptTransform), 6), name, StringDecoder.DecodeString(657492033, typeof(TextHelpers.LayoutBlock18), 7)));
        }

        /// <summary>
        /// Gives the same result as CreateHash for every input, including the exception for an
        /// unknown name.
        /// </summary>
        public override HashAlgorithm CreateHash2(string name)
        {
            return CreateHash(name);
        }

        /// <summary>
        /// Seven single-name checks, one per keyed-hash type. Each call returns a new instance, and
        /// the result is typed as KeyedHashAlgorithm whatever class is built.
        /// </summary>
        public override KeyedHashAlgorithm CreateKeyedHash(string name)
        {
            string key = CipherHelpers.NormalizeName<string>(name, 265, 294);
            if (PrimeSieve.StringEquals<string, string>(key, ConfigWriter.DecodeString(1221377535, 8L, 8), 71, 'M'))
            {
                return new StringTable();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringResolver.DecodeString(null, 0, null, 985239958), 238, 'ä'))
            {
                return new ManagedHmac();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(6L, 8, 417225829), 438, 'Ƽ'))
            {
                return new StringTable2();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringTable2.DecodeString(1617503725, typeof(JavaArrayList), 4), 562, 'ȸ'))
            {
                return new ResourceBlob();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(3, 1889560877, 'å'), 229, 'ï'))
            {
                return new CharTableD();
            }
            if (PrimeSieve.StringEquals<string, string>(key, ConfigWriter.DecodeString(1221377515, 13L, 7), 607, 'ɕ'))
            {
                return new ByteSource();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(10L, 3, 417225843), 306, 'ĸ'))
            {
                return new HmacProvider();
            }
            // Thrown when none of the seven names match; the message is built from prefix,
            // original name and suffix.
            throw new CryptographicException(ConfigWriter.DecodeString(1221377446, 9L, 1) + name + StringDecoder.DecodeString(657492039, typeof(KeyedBlockDecryptor), 1));
        }

        /// <summary>
        /// Accepts exactly two names. The first builds the framework's RNGCryptoServiceProvider and
        /// the second builds an Rc4Generator.
        /// </summary>
        public override RandomNumberGenerator CreateRandomNumberGenerator(string name)
        {
            string key = CipherHelpers.NormalizeName<string>(name, 677, 650);
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(5L, 6, 417225798), 222, 'Ô'))
            {
                return new RNGCryptoServiceProvider();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(0L, 6, 417225804), 162, '¨'))
            {
                return new Rc4Generator();
            }
            // Any name other than those two ends here, for example an empty string that normalizes
            // to a value matching neither check.
            throw new CryptographicException(CertificateSlot.ResolveString(10L, 2, 417225982) + name + StringDecoder.DecodeString(657492046, typeof(ItemInfo), 8));
        }

        /// <summary>
        /// Fifteen groups are checked in order, some with two alternatives. The first match wins,
        /// and each call constructs a new algorithm object.
        /// </summary>
        public override SymmetricAlgorithm CreateSymmetric(string name)
        {
            string key = CipherHelpers.NormalizeName<string>(name, 269, 290);
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(4L, 7, 417225811), 290, 'Ĩ'))
            {
                return new AesCipher3();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(0L, 8, 417225773), 110, 'd')
                || PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(13L, 4, 417225770), 779, '\u0301'))
            {
                return new DesCore();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(15L, 6, 417225780), 80, 'Z'))
            {
                return new ByteWordConverter();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(9L, 1, 417225956), 692, 'ʾ'))
            {
                return new SymmetricCipher3();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(13L, 5, 417225785), 318, 'Ĵ')
                || PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(0L, 2, 417225734), 497, 'ǻ'))
            {
                return new CipherNative();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(2L, 6, 417225740), 1018, 'ϰ'))
            {
                return new BlockCipherAlgorithm();
            }
            // The expected name here is built with a null final argument, while similar calls
            // elsewhere pass the caller's name.
            if (PrimeSieve.StringEquals<string, string>(key, Program.DecryptString(620696760, typeof(ChecksumProcessor), 6, null), 762, '˰'))
            {
                return new CipherAlgorithm2();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(3L, 6, 417225896), 620, 'ɦ'))
            {
                return new MessageSourceD();
            }
            if (PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(15L, 8, 417225794), 129, '\u008B')
                || PrimeSieve.StringEquals<string, string>(key, CertificateSlot.ResolveString(14L, 1, 417225758), 416, 'ƪ'))
            {
                return new KeyStreamXor();
            }
            if (PrimeSieve.StringEquals<string, string>(key, SecureBlobLoader.DecodeString(0, 1889560779, '\u0004'), 523, 'ȁ'))
            {
                return new XteaBlockCore();
            }
            // One of this group's two alternatives is built with the caller's raw name as an
            // argument, as in the last CreateHash groups.
            if (PrimeSieve.StringEquals<string, string>(key, StringTable.DecodeString(1115147813, 8, name), 430, 'Ƥ')
                || PrimeSieve.StringEquals<string, string>(key, StringResolver.DecodeString(null, 7, null, 985239946), 768, '\u030A'))
            {
                return new TeaCore();
            }
            if (PrimeSieve.StringEquals<string, string>(key, StringResolver.DecodeString(null, 5, null, 985239987), 199, 'Í')
                || PrimeSieve.StringEquals<string, string>(key, EncodedRecord.DecodeString(null, 2130587988, 7, 1), 697, 'ʳ'))
            {
                return new TeaCipher();
            }
            if (PrimeSieve.StringEquals<string, string>(key, EncodedRecord.DecodeString(null, 2130588026, 5, 8), 861, '\u0357'))
            {
                return new AesEngine();
            }
            // The last two checks use ordinal string.Equals rather than PrimeSieve.StringEquals,
            // so only an exact, case-sensitive match of the normalized key returns GcmMode or
            // ChaCha20Core.
            if (key.Equals(ConfigWriter.DecodeString(1221377406, 13L, 2)))
            {
                return new GcmMode();
            }
            if (key.Equals(StringDecoder.DecodeString(657492023, typeof(JavaFileConverter), 3)))
            {
                return new ChaCha20Core();
            }
            // Thrown for any name not accepted above. The message embeds the caller's unnormalized
            // name between a fixed prefix and suffix.
            throw new CryptographicException(SecureBlobLoader.DecodeString(0, 1889560789, '0') + name + StringDecoder.DecodeString(657492034, typeof(NamedValue), 4));
        }
    }
}
