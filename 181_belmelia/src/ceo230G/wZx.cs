/*
 * Wraps a Kerberos class. The static methods read and set class-wide options on it, namely
 * credential caching and expiration, and release cached credentials. The instance methods forward
 * each call unchanged to one Kerberos object created in the constructor, which aSV disposes.
 */
using System;

namespace ceo230G
{
    internal sealed class wZx
    {
        /// <summary>
        /// Created once per wZx and shared by every instance method; it is not replaced after aSV
        /// disposes it.
        /// </summary>
        nsoftware.Sys.Internal.Public.Kerberos kerberos = null;

        public wZx()
        {
            kerberos = new nsoftware.Sys.Internal.Public.Kerberos();
        }

        public void aSV()
        {
            kerberos.Dispose();
        }

        /// <summary>
        /// These static methods act on the Kerberos class itself, so they need no wZx instance and
        /// are not tied to any one instance.
        /// </summary>
        public static void K(bool cache)
        {
            nsoftware.Sys.Internal.Public.Kerberos.SetCacheCredentials(cache);
        }

        public static bool aSW()
        {
            bool result = nsoftware.Sys.Internal.Public.Kerberos.GetCacheCredentials();
            return result;
        }

        public static void aSH()
        {
            nsoftware.Sys.Internal.Public.Kerberos.ReleaseCachedCredentials();
        }

        public static int aSU()
        {
            return nsoftware.Sys.Internal.Public.Kerberos.GetCredentialExpiration();
        }

        public static void G(int expiration)
        {
            nsoftware.Sys.Internal.Public.Kerberos.SetCredentialExpiration(expiration);
        }

        public bool aSo()
        {
            bool result = kerberos.IsKerberos();
            return result;
        }

        public void c(string protocol)
        {
            kerberos.SetProtocol(protocol);
        }

        public void ia(string user, string password, string domain)
        {
            kerberos.SetCredentials(user, password, domain);
        }

        public void y(string principal, bool inbound)
        {
            kerberos.AcquireCredentials(principal, inbound);
        }

        public string aSF()
        {
            string result = kerberos.GetUserName();
            return result;
        }

        /// <summary>
        /// A handle returned here can be passed back to O, which hands it to CloseTokenHandle.
        /// </summary>
        public IntPtr aSJ()
        {
            IntPtr result = kerberos.GetTokenHandle();
            return result;
        }

        public void O(IntPtr handle)
        {
            kerberos.CloseTokenHandle(handle);
        }

        /// <summary>
        /// The three overloads named y differ only in their parameters; this one returns
        /// Authenticate's bool and passes the produced token out through output.
        /// </summary>
        public bool y(string target, bool mutual, bool delegation, byte[] input, out byte[] output)
        {
            bool result = kerberos.Authenticate(target, mutual, delegation, input, out output);
            return result;
        }

        public byte[] u(byte[] data)
        {
            byte[] result = kerberos.Sign(data);
            return result;
        }

        public void B(byte[] data, byte[] signature)
        {
            kerberos.VerifySignature(data, signature);
        }

        public string y(string host)
        {
            string result = kerberos.GetDefaultRealm(host);
            return result;
        }
    }
}
