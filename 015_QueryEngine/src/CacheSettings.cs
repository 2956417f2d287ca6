/*
 * Holds a cache-enabled flag and a page size that is 150000 until a valid value is set; Default is
 * one shared NullCacheSettings instance.
 */
namespace QueryEngine
{
    internal class CacheSettings
    {
        protected virtual void SetEnabledCore(bool value)
        {
            enabled = value;
        }
        public bool IsEnabled()
        {
            return enabled;
        }
        public void SetPageSize(int value)
        {
            // Only 1 to 149999 is stored; 0, negatives and 150000 or more leave the old value.
            bool ignored = value <= 0 || !(value < 150000);
            if (!ignored)
            {
                pageSize = value;
            }
        }
        public int GetPageSize()
        {
            return pageSize;
        }
        private bool enabled = false;
        private int pageSize = 150000;
        public CacheSettings()
        {
        }
        public static CacheSettings Default = new NullCacheSettings();
    }
}
