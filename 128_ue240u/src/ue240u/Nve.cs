/*
 * Passes a string first argument through jj.Yj; it gives null when X(args[0]) holds, and any
 * non-string value throws.
 */
using System;

namespace ue240u {
internal class Nve:Clr {
public Nve(): base("XML_ESCAPE",16,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
cond= !(args[0] is String);
if (!cond) {
result=jj.Yj((String)args[0]);
}
else {
throw Nro.X("Function",Nro.e("The parameter is not a valid value."));
}
}
return result;
}
}
}
