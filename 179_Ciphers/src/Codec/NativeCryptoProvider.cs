/*
 * Wraps one CryptoAPI provider context and one key handle, each kept as an IntPtr that is zero
 * when nothing is held. Callers first acquire a context, and AcquireContextWithFlags releases
 * anything already held before doing so. They then generate or import a key into keyHandle through
 * that context, and Release frees both. GetProviderType turns a provider name, which may carry a
 * ":number" suffix, into the provider type that CryptAcquireContext receives. Failures throw
 * DecodeException or ListViewHelper with a decoded message. Three static pass-throughs expose
 * impersonation undo, combo box items and regex group success.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Security.Principal;
using nsoftware.Sys.Internal.Public;



namespace Codec
{
    #region Interop

    internal sealed class NativeCryptoProvider
    {
        internal NativeCryptoProvider()
        {
            tp.Value = IntPtr.Zero;
            keyHandle = IntPtr.Zero;
        }

        static NativeCryptoProvider()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal IntPtr GetContextHandle()
        {
            return tp.Value;
        }

        internal void Release()
        {
            // Each step zeroes its handle after freeing it, so calling Release twice, or before
            // anything was acquired, makes no native call.
            ReleaseContext();
            DestroyKey();
        }

        void ReleaseContext()
        {
            if (tp.Value != IntPtr.Zero)
            {
                WinSSL.CryptReleaseContext.Invoke(tp.Value, 0);
                tp.Value = IntPtr.Zero;
            }
        }

        void DestroyKey()
        {
            if (keyHandle != IntPtr.Zero)
            {
                WinSSL.CryptDestroyKey.Invoke(keyHandle);
                keyHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The name is passed by ref because a ":number" suffix is removed from the caller's string
        /// when it parses.
        /// </summary>
        public static UInt32 GetProviderType(ref string providerName)
        {
            if (DataConverter.IsNullOrEmpty(providerName))
            {
                return 1;
            }

            int index = providerName.IndexOf(':');
            // A colon at index 0 is ignored. "Foo:24" sets providerName to "Foo" and returns 24.
            // If the suffix is empty, negative or not a number, Convert throws, the catch swallows
            // it, and the full string goes on to the name checks below.
            if (index > 0)
            {
                try
                {
                    UInt32 flags = Convert.ToUInt32(providerName.Substring(index + 1));
                    providerName = providerName.Substring(0, index);
                    return flags;
                }
                catch (Exception)
                {
                }
            }

            // Names are compared case-insensitively against decoded constants; two different names
            // both map to 13.
            if (string.Compare(providerName, ConstantLookup.Decode(4, 824811266, 14), true) == 0)
            {
                return 13;
            }
            if (string.Compare(providerName, MelmeTro.core.ConfigSetting.Ⴅ(2, 233234290, typeof(PageCache)), true) == 0)
            {
                return 3;
            }
            if (string.Compare(providerName, NumberHelper.DecodeString(4, 2, 1108398023), true) == 0)
            {
                return 18;
            }
            if (string.Compare(providerName, NodeWriter.DecryptString(typeof(Block19), 0, 2032559594, '\u0014'), true) == 0)
            {
                return 13;
            }
            if (string.Compare(providerName, CollectionVisitor.DecodeString(1539194619, 2, 1, '\u0097'), true) == 0)
            {
                return 24;
            }
            if (string.Compare(providerName, ConstantLookup.Decode(1, 824811462, 31), true) == 0)
            {
                return 12;
            }

            // Null, empty or unrecognised names all give type 1.
            return 1;
        }

        internal void AcquireContext(string providerName, string container)
        {
            AcquireContextWithFlags(providerName, container, 0);
        }

        internal void AcquireContextWithFlags(string providerName, string container, UInt32 flags)
        {
            Release();
            // An empty name becomes null here, so a null name, rather than "", reaches
            // CryptAcquireContext.
            if (providerName != null && providerName.Length == 0)
            {
                providerName = null;
            }

            bool result;
            UInt32 providerType = GetProviderType(ref providerName);

            result = WinSSL.CryptAcquireContext.Invoke(ref tp.Value, container, providerName, providerType, flags);
            if (!result)
            {
                // With bit 16 set in flags, a failure returns quietly and the context handle stays
                // as the call left it.
                if ((flags & 16) == 16)
                {
                    return;
                }
                // Only the error code -2146893802 leads to a retry. Any other code throws
                // DecodeException 221 with the formatted last error.
                if (ResourceSection.GetErrorCode('ʩ', 653) != -2146893802)
                {
                    string message = string.Format(CollectionVisitor.DecodeString(1539194672, 3, 2, 'F'), NSSystem.FormatLastError());
                    throw new DecodeException(221, message);
                }
                // The retry adds bit 8 to the caller's flags; if it also fails, DecodeException
                // 221 is thrown.
                result = WinSSL.CryptAcquireContext.Invoke(ref tp.Value, container, providerName, providerType, 8 | flags);
                if (!result)
                {
                    string message = string.Concat(AssemblyLoader.DecodeString(127056407, 1, null), BlockCipher64.BuildErrorText(35, 125));
                    throw new DecodeException(221, message);
                }
            }
        }

        internal void GenerateKey(int algorithm, UInt32 keyLength)
        {
            GenerateKeyWithFlags(algorithm, keyLength, 1);
        }

        internal void GenerateKeyWithFlags(int algorithm, UInt32 keyLength, int flag)
        {
            // CryptGenKey takes the key length in bits in the upper 16 bits of its flags. For
            // example, 2048 with flag 1 gives 0x08000001.
            bool CryptGenKeyResult = WinSSL.CryptGenKey.Invoke(tp.Value, algorithm, keyLength << 16 | (uint)flag, ref keyHandle);
            if (!CryptGenKeyResult)
            {
                string message = NodeWriter.DecryptString(typeof(IEntryReader), 6, 2032559395, 'Ý');
                throw new DecodeException(222, message);
            }
        }

        internal void ImportKey(byte[] keyBlob, UInt32 flags)
        {
            // IntPtr.Zero is passed as the import key, so the blob is imported without a separate
            // decryption key. A null keyBlob fails on .Length before any native call.
            bool CryptImportKeyResult = WinSSL.CryptImportKey.Invoke(tp.Value, keyBlob, keyBlob.Length, IntPtr.Zero, flags, ref keyHandle);
            if (!CryptImportKeyResult)
            {
                string message = AssemblyLoader.DecodeString(127056628, 1, null);
                throw new ListViewHelper(ResourceSection.GetErrorCode('\u0324', 768), message);
            }
        }

        internal static void UndoImpersonation<T>(T context, short check, char seed) where T : WindowsImpersonationContext
        {
            context.Undo();
        }

        internal static ComboBox.ObjectCollection GetComboItems<T>(T comboBox, char check, short seed) where T : ComboBox
        {
            return comboBox.Items;
        }

        internal static bool IsMatchSuccess<T>(T group, short check, char seed) where T : Group
        {
            return group.Success;
        }

        /// <summary>
        /// Filled by GenerateKeyWithFlags or ImportKey and freed by DestroyKey.
        /// </summary>
        IntPtr keyHandle;
        /// <summary>
        /// Its Value holds the context handle; it is passed by ref to CryptAcquireContext and
        /// zeroed by ReleaseContext.
        /// </summary>
        HashTransform.NativeHandle tp;
    }

    #endregion Interop
}
