/*
 * Holds a sorted map from OrderKey to MergeKeyValue, ordered by the context's key comparer, and
 * derives new books from it. ApplyMatch and ApplyFill pair values by key with another book and
 * keep only non-null results. ReduceQuantity adjusts quantities for a named symbol, and
 * RemoveEmpty drops keys that lack entries on a side. The constructor needs one key and value, so
 * a book never starts empty, and the derive methods return null instead of an empty book.
 */
namespace Archiving
{
    using System.Collections.Generic;

    #pragma warning disable
    internal class PriceLevelBook : SortedMapBase<OrderKey, MergeKeyValue>
    {
        private QueryContext context;

        public PriceLevelBook(OrderKey key, MergeKeyValue value, QueryContext queryContext) : base((IComparer<OrderKey>)queryContext.GetKeyComparer())
        {
            Put(key, value);
            context = queryContext;
        }

        /// <summary>
        /// Builds a fresh book and leaves both inputs' maps as they are. Keys of this book are
        /// matched with the other book's value for the same key, or with null when it is absent;
        /// keys found only in the other book are matched against null. Example: if this has A, B
        /// and other has B, C, then A pairs with null, B with other's B, and C with null.
        /// </summary>
        public PriceLevelBook ApplyMatch(PriceLevelBook other, MatchSide side, MetadataResolver resolver)
        {
            // Only the primary and secondary sides are accepted.
            Precondition.Check(side == MatchSide.Primary || side == MatchSide.Secondary);
            PriceLevelBook result = null;
            foreach (OrderKey key in Keys)
            {
                MergeKeyValue current = Get(key);
                MergeKeyValue otherValue;
                if (other != null && other.ContainsKey(key))
                {
                    otherValue = other.Get(key);
                }
                else
                {
                    otherValue = null;
                }
                MergeKeyValue merged = current.Match(otherValue, side, resolver, context);
                // A null match removes that key from the result.
                if (merged == null)
                {
                    continue;
                }
                // The result is created lazily with its first survivor, so a pass with no
                // survivors yields null.
                if (result == null)
                {
                    result = new PriceLevelBook(key, merged, context);
                    continue;
                }
                result.Put(key, merged);
            }
            if (other != null)
            {
                foreach (OrderKey key in other.Keys)
                {
                    // Shared keys were handled in the first loop, so they are skipped here.
                    if (ContainsKey(key))
                    {
                        continue;
                    }
                    MergeKeyValue merged = other.Get(key);
                    merged = merged.Match(null, side, resolver, context);
                    if (merged == null)
                    {
                        continue;
                    }
                    if (result == null)
                    {
                        result = new PriceLevelBook(key, merged, context);
                        continue;
                    }
                    result.Put(key, merged);
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors ApplyMatch step for step but calls Fill on each value instead of Match.
        /// </summary>
        public PriceLevelBook ApplyFill(PriceLevelBook other, MatchSide side, MetadataResolver resolver)
        {
            Precondition.Check(side == MatchSide.Primary || side == MatchSide.Secondary);
            PriceLevelBook result = null;
            foreach (OrderKey key in Keys)
            {
                MergeKeyValue current = Get(key);
                MergeKeyValue otherValue;
                if (other != null && other.ContainsKey(key))
                {
                    otherValue = other.Get(key);
                }
                else
                {
                    otherValue = null;
                }
                MergeKeyValue merged = current.Fill(otherValue, side, resolver, context);
                if (merged == null)
                {
                    continue;
                }
                if (result == null)
                {
                    result = new PriceLevelBook(key, merged, context);
                    continue;
                }
                result.Put(key, merged);
            }
            if (other != null)
            {
                foreach (OrderKey key in other.Keys)
                {
                    if (ContainsKey(key))
                    {
                        continue;
                    }
                    MergeKeyValue merged = other.Get(key);
                    merged = merged.Fill(null, side, resolver, context);
                    if (merged == null)
                    {
                        continue;
                    }
                    if (result == null)
                    {
                        result = new PriceLevelBook(key, merged, context);
                        continue;
                    }
                    result.Put(key, merged);
                }
            }
            return result;
        }

        /// <summary>
        /// Adjusts the value's own key, and every entry key in each of its entry lists, whose
        /// symbol equals name. The once-only guard in AdjustQuantity stops a double reduction when
        /// the same OrderKey object appears more than once.
        /// </summary>
        public void ReduceQuantity(ObjectName name, int quantity)
        {
            foreach (MergeKeyValue value in Values)
            {
                OrderKey valueKey = value.GetValue();
                if (NameUtil.AreEqual(valueKey.GetSymbol(), name.GetText()))
                {
                    valueKey.AdjustQuantity(quantity);
                }
                using (var lists = value.GetEntryLists())
                {
                    while (lists.MoveNext())
                    {
                        OrderEntryList list = lists.Current;
                        using (var entries = list.GetEnumerator())
                        {
                            while (entries.MoveNext())
                            {
                                OrderEntry entry = entries.Current;
                                OrderKey entryKey = entry.GetKey();
                                if (NameUtil.AreEqual(entryKey.GetSymbol(), name.GetText()))
                                {
                                    entryKey.AdjustQuantity(quantity);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A key is removed when its value holds entries but none on the side; values with no
        /// entries stay. If every key would go, null is returned and the map is left untouched;
        /// otherwise the removal happens in place and this is returned.
        /// </summary>
        public PriceLevelBook RemoveEmpty(MatchSide side)
        {
            ItemList2<OrderKey> unmatchedKeys = null;
            foreach (OrderKey key in Keys)
            {
                MergeKeyValue value = Get(key);
                if (value.GetLength() > 0 && value.FindBySide(side) == null)
                {
                    if (unmatchedKeys == null)
                    {
                        unmatchedKeys = new ItemList2<OrderKey>();
                    }
                    unmatchedKeys.Add(key);
                }
            }
            if (unmatchedKeys == null)
            {
                return this;
            }
            if (unmatchedKeys.GetLength() == GetCount())
            {
                return null;
            }
            foreach (OrderKey key in unmatchedKeys)
            {
                Remove(key);
            }
            return this;
        }

        /// <summary>
        /// Returns the context passed at construction, which also supplies the comparer for every
        /// book derived from this one.
        /// </summary>
        public QueryContext GetComparerSource()
        {
            return context;
        }
    }
}
