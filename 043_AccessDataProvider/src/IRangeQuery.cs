/*
 * Reads across an array of buffer views, either whole or windowed, returning a long.
 */
namespace AccessDataProvider {
    internal interface IRangeQuery : IRangeSource, IFlagHook, IUpdateHook {
        long Read(BufferView[] buffers, int offset, int count);
        long Read(BufferView[] buffers);
    }
}
