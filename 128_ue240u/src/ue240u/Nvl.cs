/*
 * Sh always returns -1 and wM always returns false, whatever the context or arguments.
 */
using System;

namespace ue240u {
internal class Nvl:Clr {
public Nvl(): base("_ROW_NUMBER_",11,0,1) {
}
public override Object Sh(CNH context,Object[] args) {
Object result=-1;
return result;
}
public override Boolean wM() {
Boolean result=false;
return result;
}
}
}
