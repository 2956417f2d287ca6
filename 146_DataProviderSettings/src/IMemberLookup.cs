/*
 * Gives a column and its column mapping.
 */
namespace DataProviderSettings {
    public interface IMemberLookup {
        ColumnInfo GetColumn();
        ColumnMapping GetMapping();
    }
}
