/*
 * Writes a DataRow through an EwA writer.
 */
namespace QuickBooksAdapter {
    interface IRowWriter {
        void Write(EwA writer, DataRow row);
    }
}
