/*
 * Keeps three separate stores of timestamped values, one of row lists and two of HOT values, each
 * keyed by an upper-cased string. Setters stamp a new CacheEntry from Clock.W(); getters return
 * its value only while it is not older than the caller's seconds limit, and null otherwise. Since
 * the limit comes with each call, one entry can be fresh for one caller and stale for another.
 */
namespace cos160P
{
    
    sealed class CacheEntry
    {
        public long Timestamp;
        public object Value;
        public bool IsExpired(int seconds)
        {
            // The seconds limit is scaled by 1000 before it is compared with this difference, so
            // with seconds 30 an age of exactly 30000 still counts as fresh and 30001 is expired.
            long age = Clock.W() - this.Timestamp;
            bool expired = age > seconds * 1000;
            return expired;
        }
    }
    
    sealed class Cache
    {
        private EntityMap<string, CacheEntry> boxes = new EntityMap<string, CacheEntry>();
        private EntityMap<string, CacheEntry> items = new EntityMap<string, CacheEntry>();
        private EntityMap<string, CacheEntry> keyed = new EntityMap<string, CacheEntry>();
        /// <summary>
        /// Walks every key of the given map and calls A on each key whose entry fails the IsExpired
        /// test for this limit.
        /// </summary>
        private void Purge(EntityMap<string, CacheEntry> map, int seconds)
        {
            NodeEnumerator keys = map.R();
            while (keys.OC())
            {
                string key = (string) keys.Or();
                CacheEntry entry = map.N(key);
                if (entry.IsExpired(seconds))
                {
                    map.A(key);
                }
            }
        }
        
        public RowList<HOT> GetBox(string key, int seconds)
        {
            // Upper-casing here and in SetBox makes keys that differ only in letter case share one
            // entry; a null key throws before any lookup.
            CacheEntry entry = this.boxes.N(key.ToUpper());
            RowList<HOT> result;
            // A stale entry is reported as missing but is left in the map.
            bool missing = entry == null || entry.IsExpired(seconds);
            if (!missing)
            {
                result = (RowList<HOT>) entry.Value;
            }
            else
            {
                result = null;
            }
            return result;
        }
        
        public void SetBox(string key, RowList<HOT> value)
        {
            CacheEntry entry = new CacheEntry();
            entry.Value = value;
            entry.Timestamp = Clock.W();
            this.boxes.W(key.ToUpper(), entry);
        }
        
        public HOT GetItem(string key, int seconds)
        {
            CacheEntry entry = this.items.N(key.ToUpper());
            HOT result;
            bool missing = entry == null || entry.IsExpired(seconds);
            if (!missing)
            {
                result = (HOT) entry.Value;
            }
            else
            {
                result = null;
            }
            return result;
        }
        
        public void SetItem(string key, HOT value)
        {
            CacheEntry entry = new CacheEntry();
            entry.Value = value;
            entry.Timestamp = Clock.W();
            this.items.W(key.ToUpper(), entry);
        }
        
        public HOT GetKeyed(string key, int seconds)
        {
            CacheEntry entry = keyed.N(key.ToUpper());
            HOT result;
            bool missing = entry == null || entry.IsExpired(seconds);
            if (!missing)
            {
                result = (HOT) entry.Value;
            }
            else
            {
                result = null;
            }
            return result;
        }
        
        public void SetKeyed(string key, HOT value)
        {
            CacheEntry entry = new CacheEntry();
            entry.Value = value;
            entry.Timestamp = Clock.W();
            keyed.W(key.ToUpper(), entry);
        }
        
        /// <summary>
        /// Stale entries are handled only here, with all three maps checked against the same limit.
        /// </summary>
        public void PurgeAll(int seconds)
        {
            Purge(this.boxes, seconds);
            Purge(this.items, seconds);
            Purge(keyed, seconds);
        }
    }
}
