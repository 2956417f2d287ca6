/*
 * Steps through columns by reading, skipping or finishing, and each step returns a CursorStatus.
 */
namespace AccessDataProvider {
    internal interface IColumnReader {
        CursorStatus Read();
        CursorStatus Skip();
        CursorStatus Finish();
    }
}
