/*
 * Creates or fetches an IProvider for an EUn connection, and holds a ColumnFormatContext.
 */
namespace QuickBooksAdapter {
    interface IProviderFactory {
		IProvider CreateProvider(EUn connection);
		IProvider GetProvider(EUn connection);
		ColumnFormatContext GetContext();
        void SetContext(ColumnFormatContext context);
    }
}
