/*
 * Holds trace lines with a depth and count, and returns a slice of text.
 */
namespace AccessDataProvider {
    internal interface IStackTrace {
        string[] GetLines();
        int GetDepth();
        int GetCount();
        string GetText(int start, int count);
        void Clear();
    }
}
