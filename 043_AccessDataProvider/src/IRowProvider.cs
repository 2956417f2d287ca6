/*
 * Adds a Fetch step that reports a CursorStatus to a movable field source.
 */
namespace AccessDataProvider {
    internal interface IRowProvider : IRowFactory, IMovable, IFieldSource {
        CursorStatus Fetch();
    }
}
