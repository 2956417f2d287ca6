/*
 * Sets a field by name and lists Pgl fields. It names, tests or reads a field for a ColumnInfo and
 * index, reading from a source object.
 */
namespace App.Failures {
  internal interface IFieldProvider {
    void SetField(string name);
    Pgl[] GetFields();
    string GetFieldName(ColumnInfo column);
    bool HasField(ColumnInfo column,int index);
    object GetFieldValue(object source,ColumnInfo column,int index);
  }
}
