using System;

namespace ue240u {
internal class Nvk:Clr {
public Nvk(): base("UNICODE",11,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
Object result;
bool cond= !X(args[0]);
if (!cond) {
// A null argument yields 0; otherwise the code of the first character is returned.
result=0;
}
else {
// An empty string has no first character, so it yields null.
string text=Clr.K.SM(args[0],null);
result=text.Length>0 ? (Object)(int)text[0] : null;
}
return result;
}
}
}
