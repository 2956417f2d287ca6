namespace DataProvider
{
/// <summary> RowCache is a cache that is used for persisting results
/// of a cached result set.  It stores the rows keyed by their index.
/// </summary>

	internal class RowCache {
        private ConnectionProperties<int, CachedRow> cache;
        private ValueConverter2 translator;

		/// <summary> Initialize a new instance of the cache.</summary>
		public RowCache ()
		{
			cache = new ConnectionProperties<int, CachedRow> ();
		}

        /// Set the row of the cache.  If the row is already init'd,
        /// then the old row is replaced.
        /// @param cacheRowIndex The (zero based) index of the row.
        /// @param rowValues An array of the objects to set in the row.
        public void StoreRow(int cacheRowIndex, object[] rowValues)
        {
            if (rowValues != null)
            {
                // Replacing drops the old row object, so any CachedRow held by a caller no longer
                // reflects the cache.
                if (ContainsRow(cacheRowIndex))
                {
                    // remove the old row
                    this.RemoveRow(cacheRowIndex);
                }

                // create a new row and add it to the cache.
		        CachedRow cachedRow = new CachedRow(this, rowValues);
			    cache.I(cacheRowIndex, cachedRow);
            }
        }

        /// <summary>Remove the row from the cache.</summary>
        public void RemoveRow(int cacheRowIndex)
        {
            if (ContainsRow(cacheRowIndex))
            {
                cache.F(cacheRowIndex);
            }
        }

        /// <summary>Determine if the row at the index is cached.</summary>
        public bool ContainsRow(int cacheRowIndex)
        {
            bool bResult;
            if (cache.ContainsKey(cacheRowIndex))
            {
                bResult = true;
            }
            else
            {
                bResult = false;
            }
            return bResult;
        }

        /// Get the row of the cache.
        /// @param cacheRowIndex The (zero based) index of the row.
        public CachedRow GetRow(int cacheRowIndex)
        {
            CachedRow row;

            if (ContainsRow(cacheRowIndex))
            {
                row = cache.j(cacheRowIndex);
            }
            else
            {
                row = null;
            }
            return row;
        }
        /// <summary>
        /// One converter is created lazily and shared by every row of this cache.
        /// </summary>
        internal ValueConverter2 GetConverter()
        {
            if (translator == null) {
              translator = new ValueConverter2();
            }
            return translator;
        }
	}
}
