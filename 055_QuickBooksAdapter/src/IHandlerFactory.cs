/*
 * Creates reader and writer request handlers for a context it reports support for.
 */
namespace QuickBooksAdapter {
    interface IHandlerFactory {
        bool Supports(ColumnFormatContext context);
        IRequestHandler CreateReader();
        IRequestHandler CreateWriter();
    }
}
