namespace rxo220u
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Embeds CertUsageMatch by value, which in turn embeds EnhancedKeyUsage, so any layout change in those types moves a
    /// and everything after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CertChainParams
    {
        public int N;
        public CertUsageMatch a;
    }
}
