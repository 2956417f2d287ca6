/*
 * Returns property metadata as a string array.
 */
namespace DataProviderSettings {
    internal interface INameList {
        string[] GetPropertyMetadata();
    }
}
