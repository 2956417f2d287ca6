/*
 * Extends ICursor with Rewind, HasMore and MoveNext stepping, plus two setters that write string
 * values.
 */
namespace Ado.Email {
    internal interface IMutableCursor : ICursor {
        void Rewind();
        void SetValue(int column, string value);
        void SetCellValue(int row, int column, string value);
        bool HasMore();
        void MoveNext();
    }
}
