/*
 * Counts over one BufferView, with flag and update hooks attached.
 */
namespace AccessDataProvider {
    internal interface ICounterSource : IFlagHook, IUpdateHook {
        int Count(BufferView buffer);
    }
}
