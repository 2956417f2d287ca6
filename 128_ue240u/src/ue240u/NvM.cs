/*
 * Returns the first argument's text upper-cased under the current culture, or null when X(args[0])
 * holds.
 */
using System;

namespace ue240u {
internal class NvM:Clr {
public NvM(): base("UPPER",16,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
String text;
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
text=Clr.K.SM(args[0],"");
result=text.ToUpper();
}
return result;
}
}
}
