/*
 * Answers entry queries by passing the three string arguments straight to the EntrySource given at
 * construction and returning its array unchanged.
 */
#pragma warning disable 108
namespace Catalog {
    internal sealed class EntryLookup : IEntryLookup {
        #region Fields (1)


        /// <summary>
        /// Set only by the constructor and read by GetEntries.
        /// </summary>
        private EntrySource source;
        #endregion
        #region Constructors (1)


        public EntryLookup(EntrySource entrySource) {
            source = entrySource;
        }
        #endregion
        #region Methods (1)


        // Public Methods (1) 
        public EntryInfo[] GetEntries(string first,string second,string third) {
        EntryInfo[]entries=source.GetEntries(first,second,third);
        return entries;

        }
        #endregion
    }
}
