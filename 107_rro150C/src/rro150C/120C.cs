/*
 * Wraps three pieces of low-level support: a sign-and-magnitude number built on BWE, a helper that
 * opens a certificate store through WinSSL, and a holder for a crypto provider handle and a key
 * handle. SignedNumber keeps the sign in its own field and hands the magnitude work to the base
 * class, choosing the base method by comparing signs. CryptoProvider must be acquired before
 * GenerateKey or ImportKey, because both pass the provider handle that Acquire fills. Release,
 * which the finalizer also runs, frees the context and the key and zeroes both handles, so a
 * second release does nothing.
 */
namespace rro150C {
    using System;
    using nsoftware.Sys.Internal.Public;


    internal sealed class SignedNumber : BWE {
        /// <summary>
        /// Starts at 1. AddUnsigned treats any value other than 1 as negative, while Add and
        /// Subtract only compare it with the other operand's Sign.
        /// </summary>
        internal int Sign = 1;

        internal SignedNumber() {
        }
        internal SignedNumber(int value) : base(value) {
        }

        /// <summary>
        /// When the signs match, the magnitudes go through the base d call and Sign is left alone.
        /// When they differ, Sign is multiplied by the int that W returns, so it changes only if
        /// that result is negative. For example, +5 plus -3 takes the W path, while -5 plus -3
        /// takes the d path and keeps its Sign.
        /// </summary>
        internal void Add(SignedNumber other) {
            bool differentSign = !(Sign == other.Sign);

            if (!differentSign) {
                base.d((BWE)other);
            }
            else {
                Sign *= this.W((BWE)other);
            }
        }

        /// <summary>
        /// Treats other as non-negative. A value whose Sign is 1 takes the d path and any other
        /// takes the W path, the same result as Add with other.Sign equal to 1.
        /// </summary>
        internal void AddUnsigned(BWE other) {
            bool negative = !(Sign == 1);

            if (!negative) {
                base.d(other);
            }
            else {
                Sign *= this.W(other);
            }
        }

        /// <summary>
        /// Mirrors Add with the branches swapped: equal signs take the W path and differing signs
        /// take the d path. So +5 minus -3 goes through d with Sign kept at 1.
        /// </summary>
        internal void Subtract(SignedNumber other) {
            bool differentSign = !(Sign == other.Sign);

            if (!differentSign) {
                Sign *= this.W((BWE)other);
            }
            else {
                base.d((BWE)other);
            }
        }

        /// <summary>
        /// Formatting is left to BdE, which receives the magnitude and the sign separately.
        /// </summary>
        public override string ToString() {

            BdE formatter = new BdE((BWE)this, Sign);
            string text = formatter.ToString();

            return text;
        }
    }


    internal sealed class CertificateStores {

        /// <summary>
        /// Passes flags and storeName straight to CertOpenStore with a zero provider handle. A zero
        /// store handle becomes a WSH error 271 carrying the formatted last error, so the caller
        /// gets either a non-zero handle or an exception. The returned handle is not closed here.
        /// </summary>
        internal static nint OpenSystemStore(int flags, string storeName) {

            nint store = WinSSL.CertOpenStore(10, 0, IntPtr.Zero, flags, storeName);
            string message;
            nint result;
            bool opened = !(store == IntPtr.Zero);

            if (!opened) {
                message = "Cannot open certificate store: " + NSSystem.FormatLastError();

                throw new WSH(271, message);
            }

            result = store;
            return result;
        }
        public CertificateStores() {
        }
    }


    // CSP - manages cryptographic service provider handles
    internal sealed class CryptoProvider {
        /// <summary>
        /// Both handles are zero when nothing is held. ReleaseContext and DestroyKey test for zero
        /// and reset to zero, so Release can run any number of times.
        /// </summary>
        private nint provider;
        private nint key;

        internal CryptoProvider() {
            provider = IntPtr.Zero;
            key = IntPtr.Zero;
        }
        /// <summary>
        /// The finalizer frees native handles that were never released explicitly.
        /// </summary>
        ~CryptoProvider() {
            Release();
        }

        internal nint GetHandle() {
            nint handle = provider;
            return handle;
        }

        internal void Release() {
            this.ReleaseContext();
            this.DestroyKey();
        }
        private void ReleaseContext() {
            bool released = !(provider != IntPtr.Zero);

            if (!released) {
                WinSSL.CryptReleaseContext(provider, 0);
                provider = IntPtr.Zero;
            }
        }
        private void DestroyKey() {
            bool destroyed = !(key != IntPtr.Zero);

            if (!destroyed) {
                WinSSL.CryptDestroyKey(key);
                key = IntPtr.Zero;
            }
        }

        internal void Acquire(string providerName, string containerName) {
            Acquire(providerName, containerName, 0);
        }
        /// <summary>
        /// Releases any earlier provider and key first, so the old handles are freed before the new
        /// context is acquired. An empty providerName is turned into null, while null stays null.
        /// The provider type is fixed at 1.
        /// </summary>
        internal void Acquire(string providerName, string containerName, uint flags) {
            Release();

            string message;
            uint providerType;
            bool ok = providerName == null || providerName.Length != 0;

            if (!ok) {
                providerName = null;
            }

            providerType = 1;
            ok = WinSSL.CryptAcquireContext(ref provider, containerName, providerName, providerType, flags);

            // If the call fails and flag bit 16 is set, no exception is raised. Otherwise the
            // error code -2146893802 triggers one retry with bit 8 added. Any other error, or a
            // failed retry, throws WSH 221.
            if (!ok) {
                ok = (flags & 16) == 16;

                if (!ok) {
                    ok = !(-2146893802 == NSSystem.GetLastError());

                    if (!ok) {
                        ok = WinSSL.CryptAcquireContext(ref provider, containerName, providerName, providerType, 8 | flags);

                        if (!ok) {
                            message = string.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());

                            throw new WSH(221, message);
                        }
                    }
                    else {
                        message = string.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());

                        throw new WSH(221, message);
                    }
                }
            }
        }

        internal void GenerateKey(int algorithm, uint keyBits) {
            GenerateKey(algorithm, keyBits, 1);
        }
        internal void GenerateKey(int algorithm, uint keyBits, int flags) {
            // The key size goes into the upper 16 bits and flags into the lower ones. For keyBits
            // 2048 with flags 1: 2048 << 16 | 1 = 134217729. The new handle is written into key.
            bool generated = WinSSL.CryptGenKey(provider, algorithm, (uint)(keyBits << 16 | (uint)flags), ref key);

            if (!generated) {
                throw new WSH(222, "Could not generate key.");
            }
        }

        internal void ImportKey(byte[] keyBlob, uint flags) {
            // keyBlob must not be null, since its Length is read. The import key handle passed is
            // zero, and a failure throws BWf with the last error code.
            bool imported = WinSSL.CryptImportKey(provider, keyBlob, keyBlob.Length, IntPtr.Zero, flags, ref key);

            if (!imported) {
                throw new BWf(NSSystem.GetLastError(), "Could not import key.");
            }
        }
    }
}
