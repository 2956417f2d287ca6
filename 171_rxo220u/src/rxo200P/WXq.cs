/*
 * Caches one sheet reader per scope and sheet name, and builds new readers through the abstract
 * EC. J returns the cached reader, or creates, stores and returns a new one. W releases every
 * cached reader and empties the cache. JM.t chooses between two reader types for a workbook.
 */
namespace rxo200P
{
    internal abstract class WXq
    {
        /// <summary>
        /// Searched linearly by key text; entries are removed only all together, by W.
        /// </summary>
        private readonly ked<WXq.CacheEntry> entries = new ked<WXq.CacheEntry>();

        private sealed class CacheEntry
        {
            public WXq.CacheKey Key;
            public WXN Reader;
        }

        private sealed class CacheKey
        {
            public readonly string Value;
            /// <summary>
            /// The key text is the scope, an underscore and the sheet name; for example, "a" and
            /// "Sheet1" give "a_Sheet1".
            /// </summary>
            public CacheKey(string scope, string sheetName)
            {
                this.Value = scope + "_" + sheetName;
            }
        }

        /// <summary>
        /// On a hit, the range and settings passed in are ignored, so a reader keeps the options of
        /// the call that created it. The loop keeps the last entry that LF.CY matches. Note that
        /// first goes to details.k and second to details.u.
        /// </summary>
        public WXN J(string scope, string sheetName, int first, int second, string range, WAi settings)
        {
            WXq.CacheEntry entry = null;
            WXq.CacheKey key = new WXq.CacheKey(scope, sheetName);
            WXd details;
            WXN result;
            for (int index = 0; index < this.entries.EL(); index++)
            {
                if (LF.CY(key.Value, this.entries.GD(index).Key.Value))
                {
                    entry = this.entries.GD(index);
                }
            }

            if (entry != null)
            {
                result = entry.Reader;
            }
            else
            {
                details = new WXd();
                details.u = second;
                details.k = first;
                details.j = range;
                details.djg = settings;
                entry = new WXq.CacheEntry();
                entry.Key = key;
                entry.Reader = this.EC(sheetName, details);
                this.entries.Add(entry);
                result = entry.Reader;
            }

            return result;
        }

        public abstract WXN EC(string sheetName, WXd details);
        public abstract string vN(string sheetName);

        /// <summary>
        /// Calls vj on every reader, and also o on those that are WAk, before clearing the list.
        /// </summary>
        public void W()
        {
            for (int index = 0; index < this.entries.EL(); index++)
            {
                WXq.CacheEntry entry = this.entries.GD(index);
                entry.Reader.vj();
                WAk shared = entry.Reader as WAk;
                if (shared != null)
                {
                    shared.o();
                }
            }

            this.entries.Clear();
        }

        public static class JM
        {
            /// <summary>
            /// Calls WXU.c on the name that WXB.n returns. A non-null result selects WAF; otherwise
            /// a WXZ is built with the original sheet name.
            /// </summary>
            public static WXN t(WXB workbook, string sheetName, WXd details)
            {
                WXU definition = WXU.c(workbook.n(sheetName));
                WXN result;
                bool missing = definition == null;
                if (!missing)
                {
                    result = new WAF(definition, details, workbook);
                }
                else
                {
                    result = new WXZ(sheetName, details, workbook);
                }

                return result;
            }
        }
    }
}
