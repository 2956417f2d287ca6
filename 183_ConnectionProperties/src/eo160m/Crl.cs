/*
 * Wraps a connection as a copyable node whose Ma text is a one-item list serialized by a CoU
 * writer, and whose aT always returns true.
 */
using CrT.yJ;

namespace eo160m {
internal class Crl: ClU,ClC,CGn,CGK,CGQ,CGp {
public Crl(CJo connection ,CGK config ,CmI host):base((Con)connection,config,host) {
}
protected Crl(int index,yr parent,Crl template):base(index,parent,(ClC)template) {
}
protected override ClE TM(int index,yr parent) {
ClE copy=new Crl(index,parent,this);
return copy;
}
public override string Ma() {
CoU writer=CoU.F();
Cod<Con> items=new Cod<Con>() ;
// Casting through object means Mi's result must be a CJo at runtime, or this throws
// InvalidCastException.
items.Add((CJo)(object)Mi());
string text=writer.U(items);
return text;
}
public override bool aT() {
bool result=true;
return result;
}
}}
