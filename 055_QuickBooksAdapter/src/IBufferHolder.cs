/*
 * Holds a ColumnFormatContext that callers set and later read back.
 */
namespace QuickBooksAdapter {
    interface IBufferHolder {
        void SetBuffer(ColumnFormatContext context);
        ColumnFormatContext GetBuffer();
    }
}
