namespace rxo220u
{
    using nsoftware.Sys.Internal.Public;
    using System.Runtime.InteropServices;

    /// <summary>
    /// W is a pointer to an array of CertSimpleChain pointers, each of which holds CertChainElement pointer arrays in turn.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CertChainContext
    {
        public int i;
        public CERT_TRUST_STATUS f;
        public int n;
        public CertSimpleChain** W;
    }
}
