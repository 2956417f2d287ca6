/*
 * Builds column descriptors that pair a given ordinal and name with the stored source name, while
 * every other descriptor argument is a fixed literal.
 */
namespace DataProviderSettings {
internal sealed class ColumnFactory {
 public readonly string SourceName;
 public readonly string DisplayName;
 public ColumnFactory(string sourceName, string displayName) { SourceName = sourceName;  DisplayName = displayName; }
 public ColumnInfo CreateColumn(int ordinal, string name) { ColumnInfo column = new ColumnDescriptor2(ordinal, "EvdeFen", "GaltaLor", name, name, SourceName, SourceName, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
 return column; } }
}
