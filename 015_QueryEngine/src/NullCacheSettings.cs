/*
 * CacheSettings whose enabled setter does nothing, so enabled stays false.
 */
namespace QueryEngine
{
    internal class NullCacheSettings : CacheSettings
    {
        protected override void SetEnabledCore(bool value)
        {
        }
        public NullCacheSettings()
        {
        }
    }
}
