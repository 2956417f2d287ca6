/*
 * Names one field of an index: its column, ordinal, name and sort direction.
 */
namespace AccessDataProvider {
    internal interface IFieldInfo {
        IDataColumn GetColumn();
        bool IsDescending();
        int GetOrdinal();
        string GetName();
    }
}
