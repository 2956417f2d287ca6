/*
 * Wraps the reader for a change query and gives its columns the definitions of the captured table.
 * Each result column is matched by name, case-insensitively, against the metadata, and a matched
 * column takes that definition. Unmatched columns keep their own type but take the catalog, schema
 * and table of the first metadata entry.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using sysdata = System.Data;
namespace QueryEngine{
internal sealed class MappedRowReader: DataReader {
private  DataReader source;
private  ColumnDefinition3[] columns;
private  TypeMap typeMap;
static private  int DefaultSize = 38;
static private  int DefaultScale = 0;
public MappedRowReader(DataReader a, IColumnInfo[] b){
source = a;
typeMap = TypeMap.Default.Clone();
IColumnInfo[] d = source.GetColumns();
columns = new ColumnDefinition3[d.Length];
for (int e = 0; e < d.Length; e++) {
// b needs at least one entry, since b[0] supplies the table names for every column.
columns[e] = CreateMappedColumn(d[e], b[0].GetCatalog(), b[0].GetSchema(), b[0].GetTable(), b[0].GetBaseTable());
var f = 0;
while (f<b.Length){
bool g = !StringUtil.EqualsIgnoreCase(columns[e].GetColumnName(), b[f].GetColumnName());
if (!g){
columns[e] = CreateColumn(b[f]);
break;
}
f++;
}
}
}
public  bool Read(){
bool a = false;
return a;
}
public bool HasRows(){
bool a = source.HasRows();
return a;
}
public bool IsNull(int a){
bool b = false;
return b;
}
public void Close(){
bool a = source == null;
if (!a){
source.Close();}
}
public IColumnInfo[] GetColumns(){
IColumnInfo[] a = columns;
return a;
}
/// <summary>
/// The value is converted through the source's mapping using the column definition's data type, so
/// metadata matched in the constructor decides the returned type.
/// </summary>
public  object GetValue(int a){
object b = source.GetMappedValue(a, columns[a].GetDataType());
return b;
}
public object GetMappedValue(int a, int b){
object d = source.GetMappedValue(a, b);
return d;
}
public int FieldCount(){
int a = 0;
return a;
}
public int RowCount(){
int a = 0;
return a;
}
public void ApplyFilter(IVisitor2 a){
}
/// <summary>
/// With data type 7 and a precision of zero or less, size and precision fall back to DefaultSize
/// (38) and scale to DefaultScale (0).
/// </summary>
protected internal ColumnDefinition3 CreateColumn( IColumnInfo a){
bool b = true;
bool d = a.GetDataType() != 7 || a.GetPrecision() > 0;
if (!d){
b = false;}
ColumnDefinition3 e = new ColumnDefinition3(a.GetId(), a.GetCatalog(), a.GetSchema(), a.GetTable(), a.GetTable(), a.GetColumnName(), a.GetColumnName(), a.GetDataType(), a.GetProviderType(), b?a.GetColumnSize():DefaultSize, b?a.GetPrecision():DefaultSize, b?a.GetScale():DefaultScale, false, false, false, true, false, false, false, a.GetDefaultValue(), a.GetDescription(), ColumnMetadata.From(a));
return e;
}
protected internal ColumnDefinition3 CreateMappedColumn( IColumnInfo a, string b, string d, string e, string f){
bool g = true;
bool i = a.GetDataType() != 7 || a.GetPrecision() > 0;
if (!i){
g = false;}
// The "_cdatasync_deleted" flag column gets data type and provider type 3 in place of the source
// types.
i = !StringUtil.EqualsIgnoreCase(a.GetColumnName(), "_cdatasync_deleted");
if (!i){
return new ColumnDefinition3(a.GetId(), b, d, e, f, a.GetColumnName(), a.GetColumnName(), 3, 3, g?a.GetColumnSize():DefaultSize, g?a.GetPrecision():DefaultSize, g?a.GetScale():DefaultScale, false, false, false, true, false, false, false, a.GetDefaultValue(), a.GetDescription(), ColumnMetadata.From(a));} else
{return new ColumnDefinition3(a.GetId(), b, d, e, f, a.GetColumnName(), a.GetColumnName(), a.GetDataType(), a.GetProviderType(), g?a.GetColumnSize():DefaultSize, g?a.GetPrecision():DefaultSize, g?a.GetScale():DefaultScale, false, false, false, true, false, false, false, a.GetDefaultValue(), a.GetDescription(), ColumnMetadata.From(a));}
}
}
}
