/*
 * Passes each call straight through to v, except that wnC first emits any nonzero ldq before the
 * item, and wgg runs the base step before v's.
 */
namespace dbo230h
{
internal sealed class WYE : WvZ,WYK{
public void wnh(bool value){
v.wnh(value);
}
public void wna(bool value){
v.wna(value);
}
public override void wgg(){
base.wgg();
v.wgg();
}
public void wnC(Wvm item){
bool nothingPending=ldq==0;
if(!nothingPending){
ldp.E(ldq);
A.N(ldq);
v.wnL(ldq);
v.v();
// Cleared so the next wnC call does not emit the same ldq value again.
ldq=0;
}
v.wnC(item);
}
public void qC(byte[] buffer,int offset,int count){
v.qC(buffer,offset,count);
}
public void ip(int value){
v.ip(value);
}
public void wnp(int value){
v.wnp(value);
}
public void wDu(){
v.wDu();
}
public void wDj(){
v.wDj();
}
public void wne(string value){
v.wne(value);
}
public void wnL(long value){
v.wnL(value);
}
}
}
