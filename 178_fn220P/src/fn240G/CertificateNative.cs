/*
 * Declares two native calls: one obtains the private key behind a certificate context, and the
 * other releases a CryptoAPI provider context. Both report success as a bool.
 */
using System;
using System.Runtime.InteropServices;
namespace fn240G
{
    internal sealed class CertificateNative
    {
        [DllImport("crypt32.dll", EntryPoint = "CryptAcquireCertificatePrivateKey")]
        public static extern bool AcquireCertificatePrivateKey(IntPtr p0, int p1, IntPtr p2, ref IntPtr p3, ref int p4, ref bool p5);

        [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext", CharSet = CharSet.Auto)]
        public static extern bool ReleaseContext(IntPtr p0, uint p1);
    }
}
