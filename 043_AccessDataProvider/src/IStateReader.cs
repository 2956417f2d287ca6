/*
 * Reads a state snapshot as an untyped object.
 */
namespace AccessDataProvider {
    internal interface IStateReader {
        object ReadState();
    }
}
