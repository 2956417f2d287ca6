/*
 * Reads into a single buffer view, returning an int.
 */
namespace AccessDataProvider {
    internal interface IRangeSource : IFlagHook, IUpdateHook {
        int Read(BufferView buffer);
    }
}
