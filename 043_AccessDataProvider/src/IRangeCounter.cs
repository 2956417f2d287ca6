/*
 * Counts across an array of buffer views, either whole or by offset and count.
 */
namespace AccessDataProvider {
    internal interface IRangeCounter : ICounterSource, IFlagHook, IUpdateHook {
        long Count(BufferView[] buffers, int offset, int count);
        long Count(BufferView[] buffers);
    }
}
