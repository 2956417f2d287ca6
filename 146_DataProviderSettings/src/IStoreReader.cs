/*
 * Result state that also yields its current part.
 */
namespace DataProviderSettings {
    internal interface IStoreReader : IResultState {
        IPartInfo GetPart();
    }
}
