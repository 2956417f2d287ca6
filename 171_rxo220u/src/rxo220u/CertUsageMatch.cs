namespace rxo220u
{
    /// <summary>
    /// EnhancedKeyUsage is embedded by value here, so its size depends on pointer width.
    /// </summary>
    internal struct CertUsageMatch
    {
        public uint U;
        public EnhancedKeyUsage m;
    }
}
