/*
 * Contract returning a DefaultConnectionProvider for a given name string.
 */
namespace Ado.Email {
    internal interface IServiceLocator {
        DefaultConnectionProvider Locate(string name);
    }
}
