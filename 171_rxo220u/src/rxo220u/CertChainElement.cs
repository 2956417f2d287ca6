namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout with raw pointers; the struct must be pinned or stay in unmanaged memory
    /// while those pointers are used.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CertChainElement
    {
        public int P;
        public CERT_CONTEXT* s;
        public CERT_TRUST_STATUS e;
        public IntPtr esp;
        /// <summary>
        /// p and C point to EnhancedKeyUsage, whose second field is itself a pointer to pointers.
        /// </summary>
        public EnhancedKeyUsage* p;
        public EnhancedKeyUsage* C;
        public char* u;
    }
}
