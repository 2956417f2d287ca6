/*
 * Writes flattened path entries through WriteEntry instead of looking them up in a mapping. YG
 * extends ElementPath within DepthLimit and adds paths to ElementKeys, tagged "array" or "object"
 * in TypeByPath when TrackTypes is set. YW writes a value, or on "]" or "}" the ElementKeys entry,
 * with Yn feeding ValueBuffer between those calls. YV always throws.
 */
using System;

namespace ConnectionProperties{internal class JsonStreamFlatten:lv{protected internal CT ElementPath;protected internal SqlTextBuilder ElementSnapshot;
/// <summary>
/// HasDepthLimit is false only at 0. WithinDepthLimit accepts any depth when DepthLimit is
/// negative, and otherwise only depths below it, e.g. 0 and 1 for 2. IsRootArray set to true keeps
/// YG's "object" branches off.
/// </summary>
protected internal int DepthLimit=0;protected internal bool IsRootArray=true;protected internal lf ElementKeys=new lf();
protected internal SqlTextBuilder ValueBuffer=new SqlTextBuilder();protected internal bool TrackTypes=false;
protected internal ContextVariables<string,string>TypeByPath=new ContextVariables<string,string>();
public JsonStreamFlatten(ContextHandle p):base(p){ElementPath=new CT(a);ElementSnapshot=ElementPath.K();A.U(true);}
public override ContextVariables<string,string>YY(){ContextVariables<string,string>p=A.j();return p;}public override void YV(PropertyMap p){
throw new QueueException("JsonStreamFlatten","ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");}
public override void Yz(bool p){base.Yz(p);ElementPath.i(p);}public override void Yn(string p){base.Yn(p);try{bool r=ElementKeys.w();
if(!r){ValueBuffer.SS(p);}}catch(System.Exception q){G=q;}}
/// <summary>
/// Returns when A.x() fails, or when w and H are set and o is exactly A.L() long. Exceptions are
/// stored in G.
/// </summary>
public override void YG(string p){string q;int r;string ah;bool aq=G==null;if(!aq){}else{base.YG(p);p=this.O(p);aq=A.x();if(!aq){return;}
aq=!w||!this.H||!(o.M()==A.L().Length);if(!aq){return;}try{aq=!ElementKeys.w();if(!aq){aq=!axb||IsRootArray;if(!aq){
aq=o.M()<=A.L().Length;if(!aq){q=o.ToString();ElementKeys.a(q);aq=!TrackTypes;if(!aq){TypeByPath.w(q,"object");}}}else{
aq=!this.H;if(!aq){aq=o.M()<=A.L().Length;if(!aq){q=o.ToString();ElementKeys.a(q);aq=!TrackTypes;if(!aq){TypeByPath.w(q,"array");}
aq=!HasDepthLimit();if(!aq){aq=ElementPath.M()<=0;if(!aq){ElementPath.s(y(C.w()-2,(string)null));}else{ElementPath.R(q);}}}}}}
else{aq=ElementPath.M()<=0;if(!aq){aq=!this.H&&!axb;if(!aq){r=C.w()-2;while(lw.K(C,r)){r--;}aq=!WithinDepthLimit(C.o(r));if(!aq){
// The walk back skips entries where lw.K holds, and an out-of-range depth calls N instead.
// ElementKeys takes ElementPath only while c() is below 2.
aq=!C.V(r).Equals("[");if(!aq){ElementPath.w(C.o(r));}else{ElementPath.w();}aq=ElementKeys.c()>=2;if(!aq){aq=!axb||IsRootArray;if(!aq){
ah=ElementPath.ToString();ElementKeys.a(ah);aq=!TrackTypes;if(!aq){TypeByPath.w(ah,"object");}}else{aq=!this.H||!HasDepthLimit();if(!aq){
ah=ElementPath.ToString();ElementKeys.a(ah);aq=!TrackTypes;if(!aq){TypeByPath.w(ah,"array");}}}}}else{ElementPath.N();}}else{
ElementPath.s(p);}}}aq=ElementKeys.w();if(!aq){aq=!this.H;if(!aq){ElementKeys.O(y(C.w()-2,(string)null));}else{aq=!axb;if(!aq){
ElementKeys.g(y(C.w()-2,(string)null));}}}}catch(System.Exception ao){G=ao;}}}
/// <summary>
/// On "]" or "}" the ElementKeys entry is written once s() holds, and "]" also clears awo. Other
/// values are written under ElementPath, extended by the last C entry when aE holds and the depth
/// is allowed.
/// </summary>
public override void YW(string p){try{try{string q=this.O(p);bool r=PropertyNameValidator.aE(q);int ah;bool aq=ElementKeys.w();if(!aq){
aq=!q.Equals("]");if(!aq){ElementKeys.E();aq=!ElementKeys.s();if(!aq){WriteEntry(ElementKeys.P(),ElementKeys.g());ElementKeys.K();
awo=false;}}else{aq=!q.Equals("}");if(!aq){ElementKeys.F();aq=!ElementKeys.s();if(!aq){WriteEntry(ElementKeys.P(),ElementKeys.g());
ElementKeys.K();}}else{aq=!r&&(C.a()==0||C.a()==1);if(!aq){aq=ElementKeys.c()>=2||!(ElementPath.M()>0);if(!aq){aq=!r;if(!aq){
ah=C.o(C.w()-1);aq=!WithinDepthLimit(ah);if(!aq){ElementPath.w(ah);WriteEntry(ElementPath.ToString(),awb);ElementPath.H();}}else{
WriteEntry(ElementPath.ToString(),awb);}}aq=ElementKeys.s();if(!aq){ElementKeys.K(q,ValueBuffer.ToString());}}}}}else{
aq=!r||!(o.M()==A.L().Length);if(!aq){ah=C.o(C.w()-1);aq=!WithinDepthLimit(ah);if(!aq){o.w(ah);WriteEntry(o.ToString(),awb);o.H();}}}
// ValueBuffer.K(0) runs in the finally, even after an exception is stored in G.
aq=r;if(!aq){ElementPath.H();}base.YW(p);}catch(System.Exception ao){G=ao;}}finally{ValueBuffer.K(0);}}
protected internal override void fm(string p){string q=o.ToString();bool r=awt||h.L()<=0||!CT.c(h,q);if(!r){awq=awb;}
// Every flattened write goes through this virtual, so a subclass can redirect them.
r=!A.x()||!ElementKeys.w();if(!r){A.v(q,awb);}}protected internal virtual void WriteEntry(string p,string q){A.v(p,q);}
private bool HasDepthLimit(){bool p=!(DepthLimit==0);return p;}
private bool WithinDepthLimit(int p){bool q=DepthLimit<0||p<DepthLimit;return q;}}}
