/*
 * Writes the current row of a movable, updatable field source.
 */
namespace AccessDataProvider {
    internal interface IRowWriter : IMovable, IFieldSource, IUpdatable {
        CursorStatus Write();
    }
}
