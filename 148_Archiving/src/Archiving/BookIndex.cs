/*
 * Keeps one PriceLevelBook per ObjectName and combines books through PriceLevelBook's match and
 * fill passes. AddOrMerge folds a new book into the stored one on the primary side. TakeBook
 * derives a new book for reading: it matches the stored book against nothing, drops keys lacking
 * the requested side, then reduces quantities for the name.
 */
namespace Archiving
{
    #pragma warning disable
    internal class BookIndex : KeyedStore<ObjectName, PriceLevelBook>
    {
        /// <summary>
        /// Whichever argument is non-null drives the match, so when first is null the second book's
        /// keys are processed as the current side; both null gives null.
        /// </summary>
        public static PriceLevelBook CombineMatch(PriceLevelBook first, PriceLevelBook second, MatchSide side, MetadataResolver resolver)
        {
            if (first != null)
            {
                return first.ApplyMatch(second, side, resolver);
            }
            if (second != null)
            {
                return second.ApplyMatch(first, side, resolver);
            }
            return null;
        }

        public static PriceLevelBook CombineFill(PriceLevelBook first, PriceLevelBook second, MatchSide side, MetadataResolver resolver)
        {
            if (first != null)
            {
                return first.ApplyFill(second, side, resolver);
            }
            if (second != null)
            {
                return second.ApplyFill(first, side, resolver);
            }
            return null;
        }

        public void AddOrMerge(ObjectName name, PriceLevelBook book, MetadataResolver resolver)
        {
            if (book == null)
            {
                return;
            }
            PriceLevelBook existing;
            if (ContainsKey(name))
            {
                existing = Get(name);
            }
            else
            {
                existing = null;
            }
            if (existing == null)
            {
                Put(name, book);
                return;
            }
            // Merging always uses the primary side here; if the merged result is null, the older
            // book stays stored as it was rather than being removed.
            existing = CombineMatch(existing, book, MatchSide.Primary, resolver);
            if (existing != null)
            {
                Put(name, existing);
            }
        }

        /// <summary>
        /// The stored book itself is not replaced: ApplyMatch builds a new book, and RemoveEmpty
        /// and ReduceQuantity then act on that result. A negative quantity skips the reduction
        /// step.
        /// </summary>
        public PriceLevelBook TakeBook(ObjectName name, int quantity, MatchSide side, MetadataResolver resolver)
        {
            PriceLevelBook book;
            if (ContainsKey(name))
            {
                book = Get(name);
            }
            else
            {
                book = null;
            }
            if (book != null)
            {
                book = book.ApplyMatch(null, side, resolver);
            }
            if (book != null)
            {
                book = book.RemoveEmpty(side);
            }
            if (book != null && quantity >= 0)
            {
                book.ReduceQuantity(name, quantity);
            }
            return book;
        }

        public BookIndex()
        {
        }
    }
}
