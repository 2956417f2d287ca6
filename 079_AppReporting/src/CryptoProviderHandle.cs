/*
 * Wraps a CryptoAPI provider context and one key handle as native pointers, and Release frees
 * both; the finalizer also calls Release. AcquireContextWithFlags first releases any earlier
 * handles and then acquires the context. If that fails with NTE_BAD_KEYSET, it retries once with
 * CRYPT_NEWKEYSET added. GenerateKey and ImportKey store their result in hKey using the held
 * provider, so a context has to be acquired before either is called.
 */
using System;
using nsoftware.Sys.Internal.Public; // WinSSL, NSSystem

namespace App.Reporting {
  internal sealed class CryptoProviderHandle : Object {
    private const uint CRYPT_NEWKEYSET = 0x00000008;
    private const uint CRYPT_DELETEKEYSET = 0x00000010;
    /// <summary>
    /// Only this last-error value triggers the retry that creates a new keyset; any other failure
    /// throws code 221.
    /// </summary>
    private const int NTE_BAD_KEYSET = unchecked((int) 0x80090016);

    private IntPtr hProvider;
    private IntPtr hKey;

    internal CryptoProviderHandle() {
      hProvider = IntPtr.Zero;
      hKey = IntPtr.Zero;
    }

    ~CryptoProviderHandle() {
      Release();
    }

    internal IntPtr GetProviderHandle() {
      IntPtr x = hProvider;
      return x;
    } // GetProviderHandle

    /// <summary>
    /// Each step skips a zero handle and zeroes its field after freeing, so a second Release, or
    /// the finalizer after an explicit Release, frees nothing twice.
    /// </summary>
    internal void Release() {
      ReleaseProviderContext();
      DestroyKey();
    } // Release

    private void ReleaseProviderContext() {
      if (hProvider != IntPtr.Zero) {
        WinSSL.CryptReleaseContext(hProvider, (uint) 0);
        hProvider = IntPtr.Zero;
      } // if
    } // ReleaseProviderContext

    private void DestroyKey() {
      if (hKey != IntPtr.Zero) {
        WinSSL.CryptDestroyKey(hKey);
        hKey = IntPtr.Zero;
      }
    } // DestroyKey

    internal void AcquireContext(string containerName, string CSPName) {
      AcquireContextWithFlags(containerName, CSPName, 0);
    }

    internal void AcquireContextWithFlags(string containerName, string providerName, uint flags) {
      // Releasing first means a repeated acquire does not keep the previous context or key alive.
      Release();

      // An empty container name becomes null, which CryptAcquireContext treats as the default
      // container.
      if (containerName != null) {
        if (containerName.Length == 0) containerName = null;
      } // if

      uint provType = 0x00000001;
      bool acquired = WinSSL.CryptAcquireContext(ref hProvider, providerName, containerName, provType, flags);

      if (!acquired) {
        // When the caller passed CRYPT_DELETEKEYSET, a failed call throws nothing and leaves
        // hProvider as the API set it.
        if ((flags & CRYPT_DELETEKEYSET) != CRYPT_DELETEKEYSET) {
          if (NTE_BAD_KEYSET == NSSystem.GetLastError()) {
            acquired = WinSSL.CryptAcquireContext(ref hProvider, providerName, 
              containerName, provType, CRYPT_NEWKEYSET | flags);
            if (!acquired) {
              string message = String.Format("Could not create new keyset: {0}",
                NSSystem.FormatLastError());
              throw new CodedMessageBase(221, message);
            }
          } else {
            string message = String.Format("Could not acquire CSP: {0}",
              NSSystem.FormatLastError());
            throw new CodedMessageBase(221, message);
          }
        } // if
      } // if
    } // AcquireContextWithFlags

    internal void GenerateKey(int algId, uint keyLength) {
      GenerateKeyWithFlags(algId, keyLength, 1);
    }

    internal void GenerateKeyWithFlags(int algId, uint keyLength, int keyFlags) {
      // The key length goes in the upper 16 bits and the flags in the lower bits. For example,
      // 2048 with the default flags of 1 gives 0x08000001.
      uint flags = (keyLength << 16) | (uint) keyFlags;

      bool generated = WinSSL.CryptGenKey(hProvider, algId, flags, ref hKey);

      if (!generated) {
        throw new CodedMessageBase(222, "Could not generate key.");
      }
    }

    /// <summary>
    /// No decryption key is passed (IntPtr.Zero). A null keyBlob throws on Length before the call,
    /// and a failed import throws ErrorReport with the OS error code.
    /// </summary>
    internal void ImportKey(byte[] keyBlob, uint importFlags) {
      bool imported = WinSSL.CryptImportKey(hProvider, keyBlob, keyBlob.Length,
                    IntPtr.Zero, importFlags, ref hKey);
      if (!imported) {
        throw new ErrorReport(NSSystem.GetLastError(), "Could not import key.");
      }
    }
  } // CryptoProviderHandle
} // ns
