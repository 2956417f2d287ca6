/*
 * Reports whether a range is empty or complete, and copies or slices buffer views by offset and
 * length.
 */
namespace AccessDataProvider {
    internal interface IRangeChecker {
        bool IsEmpty();
        bool IsComplete();

        void Copy(
            BufferView source, BufferView target,
            int length
        );

        BufferView Slice(
            BufferView source, int offset,
            int length
        );
    }
}
