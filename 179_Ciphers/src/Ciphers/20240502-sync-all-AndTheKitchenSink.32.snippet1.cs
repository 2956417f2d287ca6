/*
 * Wraps key material from BindingSet and ContextHolder sources into two nested record types and
 * writes each out as BER-tagged bytes. ProviderFactory.Parse accepts only a BindingSet and returns
 * an EncryptedKeyBlob. Transform accepts only a ContextHolder and returns a WrappedKeyBlob, and
 * any other source makes either method throw. Both blobs copy one header value and three parameter
 * values into a KeyStore.ContextHolder whose Body is a KeyParameters, and they compare and hash by
 * those values. KeyPair separately holds two BigNumber values and has a shared Empty instance,
 * which its static constructor builds.
 */
using System;

namespace Ciphers {
    internal sealed class ProviderFactory : ContentLoader
    {
        /// <summary>
        /// Gives the base constructor a null string. The other constructor passes its argument
        /// through unchanged.
        /// </summary>
        internal ProviderFactory()
          : base((string) null)
        {
        }

        internal ProviderFactory(string b)
          : base(b)
        {
        }

        /// <summary>
        /// Checks the runtime type only. A BindingSet is wrapped as an EncryptedKeyBlob, and
        /// anything else, including null, reaches the throw below.
        /// </summary>
        public override FeedRecord Parse(CryptoBase source)
        {
            if (source is BindingSet)
            {
                return new ProviderFactory.EncryptedKeyBlob((BindingSet) (object) source);
            }
            throw new System.Exception(StringDecoder.DecodeString(657496822, typeof (SymmetricCipher), 6));
        }

        /// <summary>
        /// Mirrors Parse, but expects a ContextHolder and builds a WrappedKeyBlob. A null or
        /// differently typed source throws.
        /// </summary>
        public override FeedSource Transform(CryptoBase source)
        {
            if (source is ContextHolder)
            {
                return new ProviderFactory.WrappedKeyBlob((ContextHolder) (object) source);
            }
            throw new System.Exception(StringDecoder.DecodeString(657496818, typeof (SequenceReader), 2));
        }

        /// <summary>
        /// Each type in this file calls ResourceProvider.RegisterResourceResolver from its static
        /// constructor, so the call runs before that type is first used.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        static ProviderFactory()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Returns Environment.OSVersion. Neither argument is read.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static OperatingSystem GetOSVersion(char marker, int key)
        {
            return Environment.OSVersion;
        }

        /// <summary>
        /// Returns the algorithm's KeySize property. The key and marker arguments are not read.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static int GetKeySize<T0>(T0 algorithm, int key, char marker) where T0 : System.Security.Cryptography.SymmetricAlgorithm
        {
            return algorithm.KeySize;
        }

        /// <summary>
        /// Holds three BigNumber values in constructor order. OpenDirectory returns the first,
        /// OpenArchive the second and OpenLink the third. Both blob types build their parameter
        /// sequence from these three, in that order.
        /// </summary>
        private sealed class KeyParameters : IContainerOpener
        {
            private BigNumber first;
            private BigNumber third;
            private Logger.SharedState secondHolder;

            internal KeyParameters(BigNumber first, BigNumber second, BigNumber third)
            {
                this.first = first;
                // The second value lives in secondHolder.Ⴓ rather than in a plain field, and
                // OpenArchive reads it back from there.
                this.secondHolder.Ⴓ = second;
                this.third = third;
            }

            public BigNumber OpenDirectory()
            {
                return this.first;
            }

            public BigNumber OpenArchive()
            {
                return this.secondHolder.Ⴓ;
            }

            public BigNumber OpenLink()
            {
                return this.third;
            }

            [System.Security.SecuritySafeCritical]
            static KeyParameters()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        private sealed class EncryptedKeyBlob : ISessionProvider, ITokenProvider, FeedRecord, IAdapterBase
        {
            private KeyStore.ContextHolder context;

            /// <summary>
            /// GetKeySlot becomes the Header. GetOuterScope, GetInnerScope and GetValueSlot become
            /// the three KeyParameters values, in that order.
            /// </summary>
            internal EncryptedKeyBlob(BindingSet b)
            {
                this.context = new KeyStore.ContextHolder();
                this.context.Header = b.GetKeySlot();
                this.context.Body = new ProviderFactory.KeyParameters(b.GetOuterScope(), b.GetInnerScope(), b.GetValueSlot());
            }

            public BigNumber GetSession()
            {
                return this.context.Header;
            }

            public IContainerOpener GetTokens()
            {
                return this.context.Body;
            }

            /// <summary>
            /// Builds the result in four passes, each with a fresh BerStream. Pass one writes the
            /// three parameters as tag 2 (INTEGER) values. Pass two writes an OID and those
            /// parameters wrapped in tag 48 (SEQUENCE). Pass three writes the Header as an INTEGER.
            /// Pass four writes the algorithm SEQUENCE and then the key as a tag 3 BIT STRING.
            /// </summary>
            public byte[] GetBuffer()
            {
                BerStream writer = new BerStream();
                writer.WriteTaggedBytes(this.context.Body.OpenDirectory().ႠႨ(), 2);
                writer.WriteTaggedBytes(this.context.Body.OpenArchive().ႠႨ(), 2);
                writer.WriteTaggedBytes(this.context.Body.OpenLink().ႠႨ(), 2);
                byte[] parameters = (byte[]) (object) writer.GetEncodedBytes();

                writer = new BerStream();
                writer.WriteOidString(ConfigWriter.DecodeString(1221375519, 11L, 1));
                writer.WriteTaggedBytes(parameters, 48);
                byte[] algorithm = (byte[]) (object) writer.GetEncodedBytes();

                writer = new BerStream();
                writer.WriteTaggedBytes(this.context.Header.ႠႨ(), 2);
                byte[] keyBytes = (byte[]) (object) writer.GetEncodedBytes();
                // bitString is one byte longer than keyBytes, and the key bytes go in from offset
                // 1. A DER BIT STRING's first content byte counts unused bits, which is zero for
                // whole bytes.
                byte[] bitString = new byte[keyBytes.Length + 1];
                Sha384Provider.Ⴃ<Array, Array>(keyBytes, 0, bitString, 1, keyBytes.Length, 727, 'ʥ');

                writer = new BerStream();
                writer.WriteTaggedBytes(algorithm, 48);
                writer.WriteTaggedBytes(bitString, 3);
                // Called after every part is written and before the encoded bytes are read.
                writer.BeginSequence();
                return (object) writer.GetEncodedBytes() as byte[];
            }

            /// <summary>
            /// Hashes by Header alone. Equals also requires equal Headers, so equal blobs hash
            /// alike.
            /// </summary>
            public override int GetHashCode()
            {
                int b = this.context.Header.GetHashCode();
                return b;
            }

            /// <summary>
            /// Accepts any ISessionProvider, not just this class. It compares the three parameters
            /// in order, stopping at the first mismatch, and then the session value against Header.
            /// </summary>
            public override bool Equals(object b)
            {
                if (!(b is ISessionProvider))
                    return false;
                ISessionProvider other = (ISessionProvider) b;
                IContainerOpener otherParameters = other.GetTokens();
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenDirectory(), this.context.Body.OpenDirectory(), 'ʼ', 665))
                    return false;
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenArchive(), this.context.Body.OpenArchive(), 'Ǝ', 427))
                    return false;
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenLink(), this.context.Body.OpenLink(), 'Ǫ', 463))
                    return false;
                return other.GetSession().Equals((object) this.context.Header);
            }

            [System.Security.SecuritySafeCritical]
            static EncryptedKeyBlob()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        private sealed class WrappedKeyBlob : IWriterProvider, ITokenProvider, FeedSource, IAdapterBase
        {
            private KeyStore.ContextHolder context;

            /// <summary>
            /// GetPrimary becomes the Header. GetSecondary, GetAlternate and GetFallback fill the
            /// three KeyParameters values, in that order.
            /// </summary>
            internal WrappedKeyBlob(ContextHolder b)
            {
                this.context = new KeyStore.ContextHolder();
                this.context.Header = b.GetPrimary();
                this.context.Body = new ProviderFactory.KeyParameters(b.GetSecondary(), b.GetAlternate(), b.GetFallback());
            }

            public BigNumber GetWriter()
            {
                return this.context.Header;
            }

            public IContainerOpener GetTokens()
            {
                return this.context.Body;
            }

            /// <summary>
            /// The parameter and algorithm passes match EncryptedKeyBlob.GetBuffer except for the
            /// OID. The last pass differs: it writes integer 0 first, then the algorithm SEQUENCE,
            /// then the Header INTEGER inside a tag 4 OCTET STRING, with no extra leading byte.
            /// </summary>
            public byte[] GetBuffer()
            {
                BerStream writer = new BerStream();
                writer.WriteTaggedBytes(this.context.Body.OpenDirectory().ႠႨ(), 2);
                writer.WriteTaggedBytes(this.context.Body.OpenArchive().ႠႨ(), 2);
                writer.WriteTaggedBytes(this.context.Body.OpenLink().ႠႨ(), 2);
                byte[] parameters = (byte[]) (object) writer.GetEncodedBytes();

                writer = new BerStream();
                writer.WriteOidString(ConfigWriter.DecodeString(1221375510, 5L, 8));
                writer.WriteTaggedBytes(parameters, 48);
                byte[] algorithm = (byte[]) (object) writer.GetEncodedBytes();

                writer = new BerStream();
                writer.WriteTaggedBytes(this.context.Header.ႠႨ(), 2);
                byte[] keyBytes = (byte[]) (object) writer.GetEncodedBytes();

                writer = new BerStream();
                writer.WriteInteger(0);
                writer.WriteTaggedBytes(algorithm, 48);
                writer.WriteTaggedBytes(keyBytes, 4);
                writer.BeginSequence();
                return (object) writer.GetEncodedBytes() as byte[];
            }

            public override int GetHashCode()
            {
                int b = this.context.Header.GetHashCode();
                return b;
            }

            /// <summary>
            /// Matches against any IWriterProvider. It checks the three parameters in order and
            /// then GetWriter against Header.
            /// </summary>
            public override bool Equals(object b)
            {
                if (!(b is IWriterProvider))
                    return false;
                IWriterProvider other = (IWriterProvider) b;
                IContainerOpener otherParameters = other.GetTokens();
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenDirectory(), this.context.Body.OpenDirectory(), '̉', 812))
                    return false;
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenArchive(), this.context.Body.OpenArchive(), 'ƭ', 392))
                    return false;
                if (!StringResolver.ValuesEqual<object, object>(otherParameters.OpenLink(), this.context.Body.OpenLink(), '\u0094', 177))
                    return false;
                return other.GetWriter().Equals((object) this.context.Header);
            }

            [System.Security.SecuritySafeCritical]
            static WrappedKeyBlob()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }
    }

    /// <summary>
    /// Pairs two BigNumber values. The public constructor rejects a null in either slot, and only
    /// the private constructor, used once for Empty, stores nulls.
    /// </summary>
    internal sealed class KeyPair
    {
        public static readonly KeyPair Empty;
        private BigNumber left;
        private Logger.SharedState right;

        private KeyPair()
        {
            this.left = (BigNumber) null;
            this.right.Ⴓ = (BigNumber) null;
        }

        public KeyPair(BigNumber b, BigNumber c)
        {
            // The check runs before any assignment, so a failed construction stores nothing.
            if (b == null || c == null)
            {
                throw new System.NullReferenceException(CertificateSlot.ResolveString(11L, 3, 417222029));
            }
            this.left = b;
            this.right.Ⴓ = c;
        }

        public BigNumber GetLeftKey()
        {
            return this.left;
        }

        public BigNumber GetRightKey()
        {
            return this.right.Ⴓ;
        }

        /// <summary>
        /// Runs four checks before any field is compared: against null, against this same instance,
        /// whether this is Empty, and whether the two types differ. After they pass, left is
        /// compared through ValuesEqual and right through its own Equals.
        /// </summary>
        public override bool Equals(object b)
        {
            if (DecryptTransform.AreSameReference<object, object>((object) null, b, 'ɛ', 543))
                return false;
            if (DecryptTransform.AreSameReference<object, object>((object) this, b, 'ͩ', 813))
                return true;
            if (DecryptTransform.AreSameReference<object, object>((object) this, (object) KeyPair.Empty, 'ʡ', 741))
                return false;
            if (SerializedEntry.IsDifferentType<System.Type, System.Type>(KeyedBlockDecryptor.ResolveType<object>(b, '\u0097', 216), ReadProcessor.ResolveType<object>((object) this, 'Ŀ', 351), '͂', 891))
                return false;
            KeyPair other = (KeyPair) b;
            if (!StringResolver.ValuesEqual<object, object>(this.left, other.left, ':', 31))
                return false;
            return this.right.Ⴓ.Equals((object) other.right.Ⴓ);
        }

        /// <summary>
        /// Empty gets 0 without touching its null fields. Any other pair combines the hashes of
        /// both values.
        /// </summary>
        public override int GetHashCode()
        {
            if (!StringResolver.ValuesEqual<object, object>((object) this, (object) KeyPair.Empty, 'ǵ', 464))
            {
                int leftHash = FileWriteStream.GetObjectHash<object>(this.left, '*', 42);
                int shift = 5;
                int rightHash = FileWriteStream.GetObjectHash<object>(this.right.Ⴓ, 'ʬ', 684);
                return leftHash << shift + rightHash;
            }
            return 0;
        }

        [System.Security.SecuritySafeCritical]
        static KeyPair()
        {
            ResourceProvider.RegisterResourceResolver();
            // Empty is assigned after resolver registration, and it is the only instance whose
            // fields are null.
            KeyPair.Empty = new KeyPair();
        }
    }
}
