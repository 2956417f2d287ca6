/*
 * Lists reserved words and function names as string arrays.
 */
namespace QuickBooksAdapter {
    interface IKeywordSource {
        string[] GetReserved();
        string[] GetFunctions();
    }
}
