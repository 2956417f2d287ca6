/*
 * Turns CryptoBase contexts into entry objects that keep their BigNumber values and can encode
 * them. Parse accepts only a CertificateSlot and gives a two-value ProviderEntry. Transform
 * accepts a CryptoAdapter and gives a two-value ProxyEntry, or an eight-value CompositeEntry for a
 * StreamCryptoAdapter. ProviderEntry and CompositeEntry lay out their values as tagged bytes
 * through BerStream, while ProxyEntry returns no buffer. Every type here calls
 * RegisterResourceResolver from its static constructor, so first use of any of them attaches
 * ResourceDecryptor.ResolveAssembly to the AppDomain's ResourceResolve event, once.
 */
namespace Ciphers
{
    internal sealed class ResourceProvider : ContentLoader
    {

        /// <summary>
        /// Set once the handler is attached and never reset, so later calls return early.
        /// </summary>
        private static bool registered;

        internal ResourceProvider() : base(null)
        {
        }

        internal ResourceProvider(string name) : base(name)
        {
        }

        public override FeedRecord Parse(CryptoBase context)
        {
            // Any other context, null included, raises a plain Exception whose message comes from
            // StringDecoder.
            if (!(context is CertificateSlot))
            {
                throw new System.Exception(StringDecoder.DecodeString(657496795, typeof(AccessRuleHelper), 2));
            }
            return new ResourceProvider.ProviderEntry(context as CertificateSlot);
        }

        public override FeedSource Transform(CryptoBase context)
        {
            // Null or non-adapter contexts throw here, so every later branch holds a
            // CryptoAdapter.
            if (!(context is CryptoAdapter))
            {
                throw new System.Exception(StringDecoder.DecodeString(657496792, typeof(TimeStampChecker), 1));
            }
            // This stream-adapter test must come before the general return; a StreamCryptoAdapter
            // reaching the fallback would be wrapped as a ProxyEntry with only two of its values.
            if (context is StreamCryptoAdapter)
            {
                return new ResourceProvider.CompositeEntry(context as StreamCryptoAdapter);
            }
            return new ResourceProvider.ProxyEntry(context as CryptoAdapter);
        }

        [System.Security.SecuritySafeCritical]
        static ResourceProvider()
        {
            RegisterResourceResolver();
        }

        [System.Security.SecuritySafeCritical]
        internal static void RegisterResourceResolver()
        {
            // Fast path without the lock once registration is done; the flag is tested again
            // inside the lock so two threads racing past this check still attach the handler only
            // once.
            if (registered)
            {
                return;
            }
            lock (typeof(ResourceProvider))
            {
                if (!registered)
                {
                    registered = true;
                    System.AppDomain.CurrentDomain.ResourceResolve += new System.ResolveEventHandler(ResourceDecryptor.ResolveAssembly);
                }
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static object GetListItem<T0>(T0 list, int index, char key1, short key2) where T0 : System.Collections.ArrayList
        {
            // Returns null without indexing unless key2 XOR key1 is 93; otherwise ArrayList
            // indexing throws for an index outside 0 to Count-1.
            if (((key2 ^ key1) - 93) != 0)
            {
                return null;
            }
            return list[index];
        }

        /// <summary>
        /// Wraps a CertificateSlot: GetFirst is kept in storage.Ⴓ and GetSecond in document.
        /// </summary>
        private sealed class ProviderEntry : IDocumentProvider, FeedRecord, IAdapterBase, IStorageProvider
        {

            private BigNumber document;

            private Logger.SharedState storage;

            internal ProviderEntry(CertificateSlot slot)
            {
                object i = null;
                this.storage.Ⴓ = i as BigNumber;
                document = null;
                object p = slot.GetFirst();
                this.storage.Ⴓ = p as BigNumber;
                document = slot.GetSecond();
            }

            public BigNumber GetDocument()
            {
                return document;
            }

            public BigNumber GetStorage()
            {
                return this.storage.Ⴓ;
            }

            public byte[] GetBuffer()
            {
                // Built in three BerStream passes: an algorithm block of an OID string plus a
                // null, then both values under tag 2 (the ASN.1 INTEGER tag), then an outer layout
                // holding the algorithm block under tag 48 and the value block under tag 3.
                BerStream stream = new BerStream();
                stream.WriteOidString(SecureBlobLoader.DecodeString(5, 1889559563, '\u0007'));
                stream.WriteNull();
                byte[] algorithm = stream.GetEncodedBytes();
                stream = new BerStream();
                // ႠႨ() is called on both values, so a null storage or document throws here.
                stream.WriteTaggedBytes(this.storage.Ⴓ.ႠႨ(), 2);
                stream.WriteTaggedBytes(document.ႠႨ(), 2);
                stream.BeginSequence();
                byte[] key = stream.GetEncodedBytes();
                // bits is one byte longer than key, and bits[0] is set to 0 after the
                // Sha384Provider.Ⴃ call. An ASN.1 BIT STRING (tag 3) begins with its count of
                // unused bits, and 0 there means whole bytes.
                byte[] bits = new byte[key.Length + 1];
                Sha384Provider.Ⴃ<System.Array, System.Array>(key, 0, bits, 1, key.Length, 439, '\u01C5');
                bits[0] = 0;
                stream = new BerStream();
                stream.WriteTaggedBytes(algorithm, 48);
                stream.WriteTaggedBytes(bits, 3);
                stream.BeginSequence();
                return stream.GetEncodedBytes();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                // Any IDocumentProvider can match, not only ProviderEntry; storage is compared
                // first and document only if storage matches.
                IDocumentProvider other = obj as IDocumentProvider;
                if (other == null)
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetStorage(), this.storage.Ⴓ, 'I', 108))
                {
                    return false;
                }
                return StringResolver.ValuesEqual<object, object>(other.GetDocument(), document, '\u0176', 339);
            }

            [System.Security.SecuritySafeCritical]
            static ProviderEntry()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        /// <summary>
        /// Wraps a plain CryptoAdapter: GetSharedTarget is kept in storage.Ⴓ and GetInnerTarget in
        /// source.
        /// </summary>
        private sealed class ProxyEntry : ISourceProvider, FeedSource, IAdapterBase, IStorageProvider
        {

            private BigNumber source;

            private Logger.SharedState storage;

            internal ProxyEntry(CryptoAdapter adapter)
            {
                object i = null;
                this.storage.Ⴓ = i as BigNumber;
                source = null;
                object p = adapter.GetSharedTarget();
                this.storage.Ⴓ = p as BigNumber;
                source = adapter.GetInnerTarget();
            }

            public BigNumber GetSource()
            {
                return source;
            }

            public BigNumber GetStorage()
            {
                return this.storage.Ⴓ;
            }

            /// <summary>
            /// Always null; this entry has no encoded form.
            /// </summary>
            public byte[] GetBuffer()
            {
                return null;
            }

            public override int GetHashCode()
            {
                int b = base.GetHashCode();
                return b;
            }

            public override bool Equals(object obj)
            {
                // Any ISourceProvider with equal storage and source matches, so a CompositeEntry
                // holding the same shared and inner targets also compares equal from this side.
                ISourceProvider other = obj as ISourceProvider;
                if (other == null)
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetStorage(), this.storage.Ⴓ, '\u008E', 171))
                {
                    return false;
                }
                return StringResolver.ValuesEqual<object, object>(other.GetSource(), source, '\u00B4', 145);
            }

            [System.Security.SecuritySafeCritical]
            static ProxyEntry()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        /// <summary>
        /// Keeps a StreamCryptoAdapter's eight values, four in fields and four in the Input,
        /// Output, Key and Iv slots of a CipherEncryptor.WorkingState.
        /// </summary>
        private sealed class CompositeEntry : IFolderProvider, ISourceProvider, FeedSource, IAdapterBase, IStorageProvider
        {

            private BigNumber source;

            private BigNumber items;

            private BigNumber parent;

            private BigNumber root;

            private CipherEncryptor.WorkingState state;

            internal CompositeEntry(StreamCryptoAdapter adapter)
            {
                this.state = new CipherEncryptor.WorkingState();
                object i = null;
                this.state.Input = i as BigNumber;
                source = null;
                items = null;
                object p = null;
                this.state.Output = p as BigNumber;
                object s = null;
                this.state.Key = s as BigNumber;
                parent = null;
                root = null;
                object x = null;
                this.state.Iv = x as BigNumber;
                // Getter mapping: GetStorage gives the shared target, GetItems the primary,
                // GetSource the inner, GetFolders the stream target, GetFiles the output target,
                // GetParent the stream auxiliary, GetRoot the secondary and GetSelection the
                // stream secondary.
                object sharedTarget = adapter.GetSharedTarget();
                this.state.Input = sharedTarget as BigNumber;
                source = adapter.GetInnerTarget();
                items = adapter.GetPrimaryTarget();
                object streamTarget = adapter.GetStreamTarget();
                this.state.Output = streamTarget as BigNumber;
                object outputTarget = adapter.GetOutputTarget();
                this.state.Key = outputTarget as BigNumber;
                parent = adapter.GetStreamAuxTarget();
                root = adapter.GetSecondaryTarget();
                object secondaryTarget = adapter.GetStreamSecondaryTarget();
                this.state.Iv = secondaryTarget as BigNumber;
            }

            public BigNumber GetItems()
            {
                return items;
            }

            public BigNumber GetFolders()
            {
                return this.state.Output;
            }

            public BigNumber GetFiles()
            {
                return this.state.Key;
            }

            public BigNumber GetParent()
            {
                return parent;
            }

            public BigNumber GetRoot()
            {
                return root;
            }

            public BigNumber GetSelection()
            {
                return this.state.Iv;
            }

            public BigNumber GetSource()
            {
                return source;
            }

            public BigNumber GetStorage()
            {
                return this.state.Input;
            }

            public byte[] GetBuffer()
            {
                // Unlike ProviderEntry, both the inner and the outer layout begin with
                // WriteInteger(0). The value block is placed under tag 4 (the ASN.1 OCTET STRING
                // tag) rather than a bit string.
                BerStream stream = new BerStream();
                stream.WriteOidString(SecureBlobLoader.DecodeString(3, 1889559565, '<'));
                stream.WriteNull();
                byte[] algorithm = stream.GetEncodedBytes();
                stream = new BerStream();
                stream.WriteInteger(0);
                // The eight values are written under tag 2 in storage, items, source, folders,
                // files, parent, root, selection order; a null value throws at its ႠႨ() call.
                stream.WriteTaggedBytes(this.state.Input.ႠႨ(), 2);
                stream.WriteTaggedBytes(items.ႠႨ(), 2);
                stream.WriteTaggedBytes(source.ႠႨ(), 2);
                stream.WriteTaggedBytes(this.state.Output.ႠႨ(), 2);
                stream.WriteTaggedBytes(this.state.Key.ႠႨ(), 2);
                stream.WriteTaggedBytes(parent.ႠႨ(), 2);
                stream.WriteTaggedBytes(root.ႠႨ(), 2);
                stream.WriteTaggedBytes(this.state.Iv.ႠႨ(), 2);
                stream.BeginSequence();
                byte[] key = stream.GetEncodedBytes();
                stream = new BerStream();
                stream.WriteInteger(0);
                stream.WriteTaggedBytes(algorithm, 48);
                stream.WriteTaggedBytes(key, 4);
                stream.BeginSequence();
                return stream.GetEncodedBytes();
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                IFolderProvider other = obj as IFolderProvider;
                if (other == null)
                {
                    return false;
                }
                // Values are compared in the order GetBuffer writes them, and the first mismatch
                // returns false.
                if (!StringResolver.ValuesEqual<object, object>(other.GetStorage(), this.state.Input, '\u0088', 173))
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetItems(), items, '\u0269', 588))
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetSource(), source, '\u02CE', 747))
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetFolders(), this.state.Output, 'p', 85))
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetFiles(), this.state.Key, '\u0302', 807))
                {
                    return false;
                }
                if (!StringResolver.ValuesEqual<object, object>(other.GetParent(), parent, '\u02AE', 651))
                {
                    return false;
                }
                // Root and selection are checked by calling Equals on the other entry's values
                // instead of ValuesEqual, so a null root or selection from other throws
                // NullReferenceException.
                if (!other.GetRoot().Equals(root))
                {
                    return false;
                }
                return other.GetSelection().Equals(this.state.Iv);
            }

            [System.Security.SecuritySafeCritical]
            static CompositeEntry()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        /// <summary>
        /// Groups five BigNumber slots and an initialized flag; LayoutKind.Auto lets the runtime
        /// choose the field order in memory, so the layout is not fixed for interop.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct SlotSet
        {

            internal BigNumber source;

            internal BigNumber target;

            internal BigNumber parent;

            internal BigNumber child;

            internal BigNumber fallback;

            internal bool initialized;
        }
    }
}
