namespace QueryEngine
{
    /// <summary>
    /// A cached value and the time it was stored.
    /// </summary>
    internal sealed class CacheItem
    {
        /// <summary>
        /// Kept as a raw tick or millisecond count, so comparisons must use the same clock source
        /// that wrote it.
        /// </summary>
        public long Timestamp;
        public object Value;
    }
}
