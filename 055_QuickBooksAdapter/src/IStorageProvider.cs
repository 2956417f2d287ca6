/*
 * Provides an ICodeLookup. IRecordSet builds on this interface.
 */
namespace QuickBooksAdapter {
    interface IStorageProvider {
        ICodeLookup GetCodeLookup();
    }
}
