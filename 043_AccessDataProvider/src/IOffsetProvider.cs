/*
 * Returns a single long offset value.
 */
namespace AccessDataProvider {
    internal interface IOffsetProvider {
        long GetOffset();
    }
}
