/*
 * Returns the first argument as text through Clr.K.SM, or an empty string when there are no
 * arguments.
 */
using System;

namespace ue240u {
internal class NvC:Clr {
public NvC(): base("TOSTRING",16,1,1) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
Object result;
bool cond=args==null|| !(args.Length>0);
if (!cond) {
result=Clr.K.SM(args[0],"");
} else {
result="";
}
return result;
}
}
}
