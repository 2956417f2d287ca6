/*
 * For dates whose L() is not below that of 1582-10-15, returns 578101 added to the int-cast value
 * of date.I(minDate,0); a null date gives null and earlier dates throw.
 */
using System;

namespace ue240u {
internal class NvN:Clr {
public NvN(): base("TO_DAYS",11,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
Object result;
FH date=Clr.K.Yp(args[0],null);
bool cond= !(date==null);
if (!cond) {
result=null;
}
else {
cond=date.L()<minDate.L();
if (!cond) {
result=(int)date.I(minDate,0)+dayOffset;
} else {
throw Nro.X("Function","The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.",date.ToString());
}
}
return result;
}
private static FH minDate=new FH(1582,10,15,0,0,0);
private static int dayOffset=578101;
}
}
