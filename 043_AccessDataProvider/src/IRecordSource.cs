/*
 * Adds access to the record header for an updatable field source.
 */
namespace AccessDataProvider {
    internal interface IRecordSource : IRecordBase, IFieldSource, IUpdatable {
        RecordHeader GetHeader();
    }
}
