/*
 * Manages mutable cursors through SetColumns, Current, Attach and Detach, with indexed read
 * cursors, an open check and Close.
 */
namespace Ado.Email {
    internal interface IRowSet {
        void SetColumns(int count, string[] names);
        IMutableCursor Current();
        void Attach(IMutableCursor cursor);
        ICursor GetCursor(int index);
        bool IsOpen();
        void Detach(IMutableCursor cursor);
        void Close();
    }
}
