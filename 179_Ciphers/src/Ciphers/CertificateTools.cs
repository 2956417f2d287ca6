/*
 * Groups static helpers that each guard one platform call with a test on two integer arguments.
 * The call runs only when key XOR check equals a fixed constant. Otherwise the helper returns
 * false, null or IntPtr.Zero, or does nothing. The static constructor registers a resource
 * resolver before any helper can run.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
    internal sealed class CertificateTools
    {
        internal byte[] buffer;
        internal int position = 0;

        public CertificateTools()
        {
        }

        [SecuritySafeCritical]
        static CertificateTools()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static bool CheckFlags(char value, int key, char check)
        {
            // Example: key 0x41 with check 'i' (0x69) gives 0x28 = 40, so the result is the
            // upper-case test on value; any other XOR returns false whatever value is.
            if ((key ^ check) != 40)
                return false;
            return char.IsUpper(value);
        }

        [SecuritySafeCritical]
        internal static string ResolveLocation(char selector, int key)
        {
            // Subtracting 44 turns the XOR into a case index. Example: selector '-' (45) with key
            // 0 gives 45 - 44 = 1, which returns the current directory. Every result other than 0
            // or 1 returns null.
            switch ((selector ^ key) - 44)
            {
                case 0:
                    return Environment.NewLine;
                case 1:
                    return Directory.GetCurrentDirectory();
                default:
                    return null;
            }
        }

        [SecuritySafeCritical]
        internal static string GetSerialNumber<T0>(T0 certificate, int key, short check) where T0 : X509Certificate2
        {
            if ((key ^ check) != 9)
                return null;
            return certificate.SerialNumber;
        }

        [SecuritySafeCritical]
        internal static byte[] GetRawData<T0>(T0 data, short key, char check) where T0 : AsnEncodedData
        {
            if ((key ^ check) != 5)
                return null;
            return data.RawData;
        }

        [SecuritySafeCritical]
        internal static void TrimList<T0>(T0 list, int index, int count, char check, int key) where T0 : ArrayList
        {
            // When the XOR check fails, the list is left unchanged and no exception is raised, so
            // callers cannot tell a skipped removal from a done one.
            if ((key ^ check) == 40)
                list.RemoveRange(index, count);
        }

        [SecuritySafeCritical]
        internal static IntPtr FindCertificate<T0>(IntPtr store, T0 subject, byte[] data, char check, int key) where T0 : class
        {
            if ((key ^ check) != 111)
                return IntPtr.Zero;
            // The generic subject is cast to string here, so any non-string argument throws
            // InvalidCastException instead of returning IntPtr.Zero.
            return CertLib.FindCert(store, (string)(object)subject, data);
        }
    }
}
