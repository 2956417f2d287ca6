/*
 * Wraps a source row reader and exposes only the columns chosen by the "GeneratedKeys" setting. FF
 * and Ge turn a position in that reduced list into a source index through ordinals. The remaining
 * members forward straight to the source. If no column is selected, the constructor calls
 * source.JA() at once.
 */
namespace frp240r {
internal class GeneratedKeysReader : El, qE {
public GeneratedKeysReader(OlF source, qO settings) {
this.source = source;
columns = SelectColumns(source, settings);
ordinals = MapColumns(columns);
if (columns.Length == 0) {
source.JA();
}
}
private int[] MapColumns(TJz[] list) {
int[] result = new int[list.Length];
for (int index = 0; index < list.Length; index++) {
TJz column = list[index];
// Each array entry is replaced in place by a TTz.D descriptor carrying its new position. The local
// column still refers to the original, so result keeps the original's x().
list[index] = TTz.D(index, column.Y(), column.mX(), column.R(), column.mT(), column);
result[index] = column.x();
}
return result;
}
private static TJz[] SelectColumns(OlF source, qO settings) {
string mode = settings.Fy("GeneratedKeys");
if (cJ.DE(mode, "All")) {
return source.Je();
}
JMJ<TJz> selected = null;
if (cJ.DE(mode, "Generated")) {
selected = new JMJ<TJz>();
foreach (TJz column in source.Je()) {
if (column.a() || column.Pk()) {
selected.Add(column);
}
}
} else if (cJ.DE(mode, "GeneratedAndKeys")) {
selected = new JMJ<TJz>();
foreach (TJz column in source.Je()) {
if (column.PP() || column.a() || column.Pk()) {
selected.Add(column);
}
}
}
// For any mode other than the three names checked, selected stays null and all source columns are
// returned.
if (selected == null) {
return source.Je();
}
return selected.t(typeof(TJz));
}
public bool QK() {
bool result = false;
return result;
}
public bool Qr() {
bool result = this.source.Qr();
return result;
}
public bool JD() {
bool result = this.source.JD();
return result;
}
public bool Jv() {
bool result = this.source.Jv();
return result;
}
public bool FJ(int index) {
bool result = this.source.FJ(index);
return result;
}
public void JA() {
this.source.JA();
}
public TJz[] Je() {
TJz[] result = columns;
return result;
}
public object FF(int index) {
// Example: if the second selected column's original x() was 5, then ordinals[1] is 5 and FF(1)
// reads source.FF(5).
object value = this.source.FF(ordinals[index]);
return value;
}
public object Ge(int index, int kind) {
object value = this.source.Ge(ordinals[index], kind);
return value;
}
public int Jp() {
int count = columns.Length;
return count;
}
public int JZ() {
int result = this.source.JZ();
return result;
}
public void FQ(SA value) {
this.source.FQ(value);
}
private OlF source;
private TJz[] columns;
private int[] ordinals;
}
}
