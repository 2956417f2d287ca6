/*
 * Reads or removes an index entry at an integer position.
 */
namespace AccessDataProvider {
    internal interface IIndexReader {
        IndexEntry GetEntry(int position);
        void Remove(int position);
    }
}
