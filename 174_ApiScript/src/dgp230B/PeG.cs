/*
 * Keeps a process-wide registry of PeD entries keyed by their id, and every public operation locks
 * the shared cache map. U adds an entry only when none exists for the same RZ object, which it
 * finds by reference identity, and returns that entry's id. The id is then the key for reading or
 * setting the flag, adding to the total, listing copies and removing the entry.
 */
namespace dgp230B
{
    internal class PeG
    {
        private static jsG<string, PeD> cache = new jsG<string, PeD>();

        /// <summary>
        /// The lookup and the insert run under one lock, so two threads registering the same RZ get
        /// the same id rather than two entries.
        /// </summary>
        public static string U(RZ b, ya d)
        {
            lock (cache)
            {
                PeD entry = D(b);
                if (entry == null)
                {
                    entry = new PeD(b, d);
                    cache.J(entry.e, entry);
                }
                return entry.e;
            }
        }
        /// <summary>
        /// Returns copies, so callers cannot change cached flags or totals through the result. When
        /// Ga.UG(d) is false, only the entry with id d is checked; otherwise every entry is
        /// filtered by b and d, and a null value skips that filter.
        /// </summary>
        public static PeD[] o(string b, string d)
        {
            lock (cache)
            {
                Psk<PeD> result = new Psk<PeD>();
                if (!Ga.UG(d))
                {
                    PeD entry = Find(d);
                    if (entry != null && (b == null || Ga.uQ(entry.K, b)))
                    {
                        result.Add(entry.c());
                    }
                }
                else
                {
                    vvO keys = cache.p();
                    while (keys.gC())
                    {
                        PeD entry = cache.X((string)keys.gH());
                        if ((b == null || Ga.uQ(b, entry.K)) && (d == null || Ga.uQ(d, entry.e)))
                        {
                            result.Add(entry.c());
                        }
                    }
                }
                return result.o();
            }
        }
        public static bool k(string b)
        {
            if (b != null)
            {
                lock (cache)
                {
                    PeD entry = Find(b);
                    if (entry != null)
                    {
                        return entry.J;
                    }
                }
            }
            return false;
        }
        public static void X(string b, bool d)
        {
            if (b != null)
            {
                lock (cache)
                {
                    PeD entry = Find(b);
                    if (entry != null)
                    {
                        entry.J = d;
                    }
                }
            }
        }
        /// <summary>
        /// Adds d to the entry's total, and a null or unknown id is ignored without error.
        /// </summary>
        public static void k(string b, long d)
        {
            if (b != null)
            {
                lock (cache)
                {
                    PeD entry = Find(b);
                    if (entry != null)
                    {
                        entry.q += d;
                    }
                }
            }
        }
        public static void c(string b)
        {
            lock (cache)
            {
                if (cache.ContainsKey((object)b))
                {
                    cache.q(b);
                }
            }
        }
        /// <summary>
        /// Compares owners by reference, not by equality, and takes no lock itself; U calls it
        /// while already holding the cache lock.
        /// </summary>
        public static PeD D(RZ b)
        {
            vvO keys = cache.p();
            while (keys.gC())
            {
                PeD entry = cache.X((string)keys.gH());
                if ((object)b == entry.k())
                {
                    return entry;
                }
            }
            return null;
        }
        /// <summary>
        /// The nested lock is allowed because C# locks are re-entrant for the thread that already
        /// holds them.
        /// </summary>
        private static PeD Find(string id)
        {
            lock (cache)
            {
                if (cache.ContainsKey((object)id))
                {
                    return cache.X(id);
                }
                return null;
            }
        }
    }
}
