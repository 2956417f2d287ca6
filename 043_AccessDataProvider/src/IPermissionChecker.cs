/*
 * Decides whether a named operation is allowed on a database file path.
 */
namespace AccessDataProvider {
    internal interface IPermissionChecker {
        bool IsAllowed(DatabaseFilePath path, string operation);
    }
}
