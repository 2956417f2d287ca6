/*
 * Row source for a result that wraps its column list. pN builds a map from each column name to the
 * current row's value and converts it with COH.X.
 */
namespace rcp240Y {
internal sealed class CXq : CXO, wq {
GGw[] columns;
public CXq(CXb owner, string name, GGw[] columns) : base(owner, name, null, true, false) {
this.columns = columns; }
public bool ly() {
bool result;
result = false;
return result; }
public bool lN() {
bool result;
result = this.NJ();
return result; }
public bool ls(int index) {
bool result;
result = j(index);
return result; }
public GGw[] lc() {
GGw[] result;
result = columns;
return result; }
public object lZ(int index) {
object result;
result = pN(index, 16);
return result; }
public object pN(int index, int type) {
int count;
Cba row;
int position;
object value;
count = k().Length;
row = new Cba();
position = 0;
while ((position < count)) {
COw column;
column = k()[position];
value = this.yi(position);
// Null values are stored as Csz.f rather than null.
row.d(column.L(), ((value == null
) ? Csz.f
: value));
position++;
}
value = COH.X((object)row, false, true);
return value;
}
public int lJ() {
int result;
result = columns.Length;
return result; }
public int ls() {
int result;
result = -1;
return result; }
public void wx(um resultSet) {
}
}
}
