/*
 * Collects name/value pairs under syncRoot and hands them on in Flush. Add sets pendingState to 1,
 * and Flush resets it to 0, passing pairs to L.W only if it was 1.
 */
namespace QueryEngine {
internal sealed class PairBuffer {
private object syncRoot;
private int pendingState;
private LinkCollection names;
private LinkCollection values;
internal void Flush() {
lock(this.syncRoot){
int state = pendingState;
this.pendingState = 0;
if(state == 1){
// names and values are walked with one index, so Add must always append to both together.
for(int index = 0;index < this.values.u(); index++)L.W((this.names.M(index)).ToString(),(this.values.M(index)).ToString() );
values.Clear();
names.Clear();
}
StreamUtil.M(syncRoot);
}
}
internal bool IsEmpty() {
bool result = pendingState == 0;
return result;
}
internal void Add(string name, string value) {
lock(this.syncRoot){
pendingState = 1;
names.Add((object)name );
values.Add((object)value );
}
}
}}
