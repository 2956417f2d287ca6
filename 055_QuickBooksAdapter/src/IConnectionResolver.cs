/*
 * Resolves connection info and an EUn into an array of EUn values.
 */
namespace QuickBooksAdapter {
    interface IConnectionResolver {
        EUn[] Resolve(ConnectionInfo info, EUn connection);
    }
}
