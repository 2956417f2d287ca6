/*
 * Moves a record cursor to the first, next, previous or last record, or resets or closes it; every
 * move returns a CursorStatus.
 */
namespace AccessDataProvider {
    internal interface IRecordCursor : INavigable, IMovable, IFieldSource, ISeekable {
        CursorStatus MoveFirst();
        CursorStatus MoveNext();
        CursorStatus MovePrevious();
        CursorStatus MoveLast();
        CursorStatus Reset();
        CursorStatus Close();
    }
}
