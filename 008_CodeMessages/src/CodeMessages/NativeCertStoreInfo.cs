/*
 * Interop struct of sizes, flags and pointers. Certificates and Stores are double pointers that
 * sit beside the CertificateCount and StoreCount fields, followed by int and uint timeout, cache
 * and depth settings.
 */
using nsoftware.Sys.Internal.Public;
using System;
using System.Runtime.CompilerServices;
using System.Security;
namespace CodeMessages
{
    internal struct NativeCertStoreInfo
    {
        public uint Size;
        public uint Flags;
        public unsafe CERT_CONTEXT** Certificates;
        public unsafe void* Context;
        public uint CertificateCount;
        public unsafe void** Stores;
        public uint StoreCount;
        public unsafe uint* StoreFlags;
        public int Timeout;
        public int CacheSize;
        public int MaxDepth;
        public uint CacheFlags;
        public uint RetrievalTimeout;
        public uint ExtraFlags;
    }
}
