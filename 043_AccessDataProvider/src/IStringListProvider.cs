/*
 * Returns an array of names and an array of values.
 */
namespace AccessDataProvider {
    internal interface IStringListProvider {
        string[] GetNames();
        string[] GetValues();
    }
}
