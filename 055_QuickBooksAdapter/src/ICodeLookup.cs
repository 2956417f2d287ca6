/*
 * Looks up integer codes, long codes, ordinals and sizes by name.
 */
namespace QuickBooksAdapter {
    interface ICodeLookup {
        int GetCode(string name);
        long GetLongCode(string name);
        int GetOrdinal(string name);
        int GetSize(string name);
    }
}
