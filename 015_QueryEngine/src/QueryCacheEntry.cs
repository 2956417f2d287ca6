/*
 * Records its creation time from Clock.F() and decides expiry by comparing the elapsed Clock.F()
 * difference with a lifetime times 1000. A lifetime of -1 never expires. IsExpired uses the stored
 * lifetime, while IsExpiredAfter uses one passed in.
 */
using System;
namespace QueryEngine
{
    internal class QueryCacheEntry
    {
        private long _beginTime;
        private int _cacheTime;

        public QueryCacheEntry(int cacheTime)
        {
            _beginTime = Clock.F();
            _cacheTime = (Int32)cacheTime;
        }

        public bool IsExpired()
        {
            if (_cacheTime == -1)
            {
                return false;
            }

            long now = Clock.F();

            var ret = (now - this._beginTime) > (_cacheTime * 1000);
            return ret;
        }

        public bool IsExpiredAfter(int cacheTime)
        {
            if (cacheTime == -1)
            {
                return false;
            }

            long now = Clock.F();
            return (now - this._beginTime) > (cacheTime * 1000);
        }

    }
}
