/*
 * Returns K() of the first argument converted to FH, or null when X(args[0]) holds.
 */
using System;

namespace ue240u {
internal class Nvj:Clr {
public Nvj(): base("YEAR",11,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
FH date;
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
date=Clr.K.Yp(args[0],new FH());
result=date.K();
}
return result;
}
}
}
