/*
 * Holds a list of OrderEntry items and reduces it when it holds several priced entries. MatchOrder
 * splits entries into priced and plain ones and sorts the priced ones with the context's entry
 * comparer, collapsing those that compare equal. It then walks neighbouring pairs through
 * OrderEntry's rule table and returns the plain entries plus the priced survivors.
 */
namespace Archiving
{
    using System;
    using System.Collections.Generic;

    #pragma warning disable
    internal class OrderEntryList : ItemList2<OrderEntry>
    {
        /// <summary>
        /// Returns null, not an empty list, when no entry is on the requested side, so callers must
        /// check for null.
        /// </summary>
        public OrderEntryList FilterBySide(MatchSide side)
        {
            OrderEntryList filtered = null;
            var enumerator = GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    OrderEntry entry = enumerator.Current;
                    if (!entry.IsOnSide(side))
                    {
                        continue;
                    }
                    if (filtered == null)
                    {
                        filtered = new OrderEntryList();
                    }
                    filtered.Add(entry);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return filtered;
        }

        /// <summary>
        /// Rebuilds the list in comparer order through a sorted map keyed by the entry itself;
        /// entries that compare as 0 share one slot, so the list can shrink.
        /// </summary>
        private void SortUnique(OrderEntryComparerBase comparer)
        {
            if (GetLength() < 2)
            {
                return;
            }
            SortedMapBase<OrderEntry, OrderEntry> sorted = new SortedMapBase<OrderEntry, OrderEntry>((IComparer<OrderEntry>)comparer);
            var enumerator = GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    OrderEntry entry = enumerator.Current;
                    sorted.Put(entry, entry);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            Clear();
            foreach (OrderEntry entry in sorted.Values)
            {
                Add(entry);
            }
        }

        public OrderEntryList MatchOrder(OrderKey key, MetadataResolver resolver, QueryContext context)
        {
            OrderEntryList plainEntries = null;
            OrderEntryList pricedEntries = null;
            var enumerator = GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    OrderEntry entry = enumerator.Current;
                    if (entry.GetKey().IsPriced() == true)
                    {
                        if (pricedEntries == null)
                        {
                            pricedEntries = new OrderEntryList();
                        }
                        pricedEntries.Add(entry);
                        continue;
                    }
                    if (plainEntries == null)
                    {
                        plainEntries = new OrderEntryList();
                    }
                    plainEntries.Add(entry);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            // With fewer than two priced entries there is nothing to pair, and the same list
            // object is returned unchanged.
            if (pricedEntries == null || pricedEntries.GetLength() < 2)
            {
                return this;
            }
            if (plainEntries == null)
            {
                plainEntries = new OrderEntryList();
            }
            // Resolving first gives the key a sequence from metadata when it had none, and
            // Dispatch needs that sequence before any rule runs.
            if (resolver != null)
            {
                key.Resolve(resolver);
            }
            pricedEntries.SortUnique(context.GetEntryComparer());
            // Collapsing may leave only one priced entry; it is appended to the plain entries
            // without applying any rules.
            if (pricedEntries.GetLength() < 2)
            {
                var pricedEnumerator = pricedEntries.GetEnumerator();
                try
                {
                    while (pricedEnumerator.MoveNext())
                    {
                        OrderEntry entry = pricedEnumerator.Current;
                        plainEntries.Add(entry);
                    }
                }
                finally
                {
                    if (pricedEnumerator != null)
                    {
                        ((IDisposable)pricedEnumerator).Dispose();
                    }
                }
                return plainEntries;
            }
            // Survivors are collected in a HashSet. Neither OrderEntry nor ValueHolder overrides
            // Equals, so it deduplicates by reference, and its enumeration order is not the sorted
            // order.
            HashSet<OrderEntry> kept = new HashSet<OrderEntry>();
            OrderEntry previous = pricedEntries.GetItem(0);
            for (int u = 1;u < pricedEntries.GetLength();++u)
            {
                OrderEntry current = pricedEntries.GetItem(u);
                // The later entry is the rule row and the earlier one the column. For sorted
                // entries A, B, C, B is paired with A first, and if that keeps only B, then C is
                // paired with B.
                OrderEntry[] results = current.ApplyRules(previous, key.GetSequence(), context);
                // A null result stops the whole match and returns null.
                if (results == null)
                {
                    return null;
                }
                // An empty result clears everything, plain entries included, and returns the empty
                // list.
                if (results.Length == 0)
                {
                    plainEntries.Clear();
                    return plainEntries;
                }
                foreach (OrderEntry result in results)
                {
                    previous = result;
                    kept.Add(result);
                }
                // When both entries survive, the next pair uses the current entry instead of the
                // last element of results.
                if (results.Length > 1)
                {
                    previous = current;
                }
            }
            // Plain entries come first, followed by the priced survivors.
            foreach (OrderEntry entry in kept)
            {
                plainEntries.Add(entry);
            }
            return plainEntries;
        }

        public OrderEntryList()
        {
        }
    }
}
