/*
 * Resolves a name to a string and lists the known names.
 */
namespace AccessDataProvider {
    internal interface IStringResolver {
        string Resolve(string name);
        string[] GetNames();
    }
}
