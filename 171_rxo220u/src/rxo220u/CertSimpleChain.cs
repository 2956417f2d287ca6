namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;

    /// <summary>
    /// O is a pointer to an array of CertChainElement pointers; r is read alongside it, so keep the two fields
    /// adjacent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CertSimpleChain
    {
        public int W;
        public CERT_TRUST_STATUS D;
        public int r;
        public CertChainElement** O;
        public void* y;
    }
}
