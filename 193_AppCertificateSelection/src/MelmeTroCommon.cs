/*
 * Two helpers used in certificate selection: TokenFactory builds short tokens from the current
 * time and hash codes, and completes a bare address with a domain; StoredValue is a named byte
 * payload with a protection flag, copied shallowly by Clone.
 */
using System;
using Microsoft.Win32;


namespace App.CertificateSelection
{
    #region Class Definitions
    internal sealed class TokenFactory
    {
        public static string GenerateToken(CertificateStoreBase store)
        {
            string token = ComputeToken(store, 6);
            return token;
        }
        /// <summary>
        /// The seed mixes the Unix time with the store's hash code and a fresh object's hash code,
        /// so calls in the same millisecond can still differ; it is then passed through
        /// CryptoHelper calls together with length.
        /// </summary>
        public static string ComputeToken(CertificateStoreBase store, int length)
        {
            long seed = Utilities.GetUnixTimeMilliseconds() + store.GetHashCode() + new object().GetHashCode();
            byte[] bytes = CryptoHelper.Ob(store.GetHashCode() + "" + seed);
            string token = CryptoHelper.ON(CryptoHelper.Q(8, CryptoHelper.Q(length, bytes)));
            return token;
        }
        public static string NormalizeAddress(string address, string domain)
        {
            int start;
            int end;
            int at;
            string result;
            bool skip = domain.IndexOf("<") <= 0;
            if (!skip)
            {
                start = domain.IndexOf("<") + 1;
                skip = start <= 0;
                if (!skip)
                {
                    end = domain.IndexOf(">", start);
                    skip = end <= start;
                    if (!skip)
                    {
                        domain = StringSlicer.R(domain, start, end);
                    }
                    else
                    {
                        domain = StringSlicer.o(domain, start);
                    }
                }
            }
            skip = address.IndexOf("@") >= 0;
            if (!skip)
            {
                at = domain.IndexOf("@");
                skip = at <= 0;
                if (!skip)
                {
                    domain = StringSlicer.o(domain, at);
                }
                else
                {
                    domain = "@" + domain;
                }
                // Prevents appending the domain twice when the address already ends with or
                // contains it.
                skip = address.IndexOf(domain) >= 0;
                if (!skip)
                {
                    address += domain;
                }
            }
            result = address;
            return result;
        }
    }
    #endregion

    #region StoredValue
    /// <summary>
    /// Holds a name, a byte payload and a protected flag, all set in the constructor.
    /// </summary>
    internal sealed class StoredValue : CloneableBase
    {
        private string name = "";
        private byte[] data = new byte[] { };
        private bool protectedFlag = false;
        public StoredValue(string name, byte[] data, bool isProtected)
        {
            this.name = name;
            this.data = data;
            protectedFlag = isProtected;
        }
        public string GetName()
        {
            string value = name;
            return value;
        }
        public byte[] GetData()
        {
            // Returns the stored array itself, so a caller's changes show up in this object.
            byte[] value = data;
            return value;
        }
        public bool IsProtected()
        {
            bool value = protectedFlag;
            return value;
        }

        public void SetData(byte[] value)
        {
            // The given bytes are passed through CryptoHelper.X before being stored, unlike the
            // constructor, which stores its array as given.
            data = CryptoHelper.X(value);
        }
        public override object Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same byte array until SetData
            // replaces it on one side.
            object copy = MemberwiseClone();
            return copy;
        }
    }
    #endregion StoredValue

}
