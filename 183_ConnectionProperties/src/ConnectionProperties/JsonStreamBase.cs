/*
 * Matches JSON paths, held in PathBuilder and, with UseValueBuilder, also ValueBuilder, against
 * the avb map. YG extends the builders, YW calls H on them after base.YW when aE holds, and fm
 * passes matched keys with their avb names to A.R. Exceptions are stored in G, and YG and YW do
 * nothing while G is set. With MergeEnabled, Yn writes running counters into id columns, and in
 * ValueMode 2 Yf holds back rows by those ids.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
namespace ConnectionProperties{internal class JsonStreamBase:lv{protected internal CT
PathBuilder;protected internal SqlTextBuilder PathSnapshot;protected internal CT ValueBuilder;protected internal SqlTextBuilder ValueSnapshot;
/// <summary>
/// Only YV sets these, and only to true; they select the bracket-aware lookups in fm and
/// JsonStreamIndexed.
/// </summary>
protected internal bool HasBracketKey=false;protected internal bool EndsWithIndex=false;protected internal bool MergeEnabled=false;
protected internal string IdSuffix="_id";protected internal bool UseValueBuilder=false;private int minPathLength=-1;private string idPrefix=null;
/// <summary>
/// ValueMode 1 keeps one counter per path through counterIndexByPath, while ValueMode 2 uses only
/// slots 0 and 1.
/// </summary>
protected internal int ValueMode=0;private string separator=":";private int[]counters=new int[12];private string[]counterNames=new string
[12];private ContextVariables<string,int>counterIndexByPath=new ContextVariables<string,int>();private int idColumnIndex=-1;
public JsonStreamBase(ContextHandle p):base(p){PathBuilder=new CT(base.a);PathSnapshot=PathBuilder.K();ValueBuilder=new CT(base.a);ValueSnapshot=ValueBuilder.K();}
/// <summary>
/// The scan runs only when awe is set. "a[0]" turns on both flags, but "[0]" turns on only
/// EndsWithIndex, because "[" must come after the first character.
/// </summary>
public override void YV(PropertyMap p){base.YV(p);ChildIterator q;string r;bool ah=!awe;if(!ah){q=avb.U();while(q.Xm()){r=(string)q.oz();
ah=EndsWithIndex||!r.EndsWith("]");if(!ah){EndsWithIndex=true;}ah=HasBracketKey||!(r.IndexOf('[')>0);if(!ah){HasBracketKey=true;}}}}
public override void Yz(bool p){base.Yz(p);PathBuilder.i(p);ValueBuilder.i(p);}
/// <summary>
/// Yn runs after AppendPath, so the counters see the new entry. A ValueBuilder failure returns
/// before PathBuilder changes.
/// </summary>
public override void YG(string p){System.Exception q;bool r=G==null;if(!r){}else{base.YG(p);p=this.O(p);r=!UseValueBuilder;if(!r){try{
AppendValuePath(p,this.H,axb);}catch(System.Exception ah){q=ah;G=q;return;}}r=base.A.x();if(!r){return;}try{AppendPath(p,this.H,axb);
r=!MergeEnabled||!axb;if(!r){Yn();}}catch(System.Exception aq){q=aq;G=q;}}}
/// <summary>
/// With both flags false and PathBuilder no longer than A.L(), AppendPath rebuilds PathBuilder from
/// o's text.
/// </summary>
public override void YW(string p){string q;bool ah=G==null;if(!ah){}else{q=this.O(p);try{ah=!PropertyNameValidator.aE(q)||PathBuilder.M()>
base.A.L().Length;if(!ah){AppendPath(q,false,false);}base.YW(p);ah=PropertyNameValidator.aE(q);if(!ah){PathBuilder.H();ah=!UseValueBuilder;
if(!ah){ValueBuilder.H();}}}catch(System.Exception r){G=r;}}}
/// <summary>
/// Lookups run in order, and each hit passes the avb name and awb to A.R. First come the builders
/// extended by the last C entry, then (with HasBracketKey) their current text, which returns early,
/// then the plain path.
/// </summary>
protected internal override void fm(string p){int q;string r,ah,ao,aq,at;bool az=!EndsWithIndex||!PropertyNameValidator.aE(p);if(!az){
q=C.w()-1;PathBuilder.w(C.o(q));r=PathBuilder.ToString();PathBuilder.H();az=!avb.ContainsKey(r);if(!az){base.A.R(r,(string)avb.a(r),awb);}
az=!UseValueBuilder;if(!az){ValueBuilder.w(C.o(q));ah=ValueBuilder.ToString();ValueBuilder.H();az=!avb.ContainsKey(ah);if(!az){
base.A.R(ah,(string)avb.a(ah),awb);}}}az=!HasBracketKey;if(!az){ao=PathBuilder.ToString();az=!avb.ContainsKey(ao);if(!az){
base.A.R(ao,(string)avb.a(ao),awb);az=!PathBuilder.g()||ao.Length==o.M();if(!az){base.YC(p,true);}return;}az=!UseValueBuilder;if(!az){
aq=ValueBuilder.ToString();az=!avb.ContainsKey(aq);if(!az){base.A.R(aq,(string)avb.a(aq),awb);az=!ValueBuilder.g()||aq.Length==o.M();
if(!az){base.YC(p,true);}return;}}}az=!base.P||!base.A.x();if(!az){az=!w||!this.d.Contains(base.A.L());if(!az){base.fm(p);return;}
at=PathBuilder.ToString();az=awe&&avb.ContainsKey(at);if(!az){base.A.v(at,awb);}}base.YC(p,true);}
/// <summary>
/// In ValueMode 2 a row is held back when aE(idPrefix) fails and either idColumnIndex is unset or
/// aE holds for that column's value. q keeps the list of the last held-back row.
/// </summary>
protected internal override void Yf(){bool p=false;ItemList q=null;IItem r;PropertyMap ah;int ao;bool aq;while(base.A.E()){L();r=awz.on();
r.Sl(true);r.SG(base.A.g());r.Sp(base.A.a());aq=ValueMode!=2||PropertyNameValidator.aE(idPrefix)||idColumnIndex>=0&&
!PropertyNameValidator.aE(r.Sm(idColumnIndex));if(!aq){q=r.oq() as ItemList;}else{p=true;aq=!(base.S==null);if(!aq){awz.op();}else{
// When no row was dispatched and E and avt hold, one more row goes out with "@isoutervalue" set to
// "true". It goes into the held-back list, padded with nulls up to that column, or else through
// A.R.
base.S.Yo(awz);}}}aq=p||!E||!avt;if(!aq){r=awz.on();r.Sl(true);aq=q==null;if(!aq){ah=base.A.a();aq=!ah.ContainsKey("@isoutervalue");
if(!aq){ao=(int)ah.a("@isoutervalue");}else{ao=ah.R();ah.j("@isoutervalue",ah.R());}while(q.y()<=ao){q.Add((object)null);}
q.y(ao,"true");r.SG(q);}else{base.A.R("/json/@isoutervalue","@isoutervalue","true");base.A.F();r.SG(base.A.g());}r.Sp(base.A.a());
aq=!(base.S==null);if(!aq){awz.op();}else{base.S.Yo(awz);}}}
/// <summary>
/// When PathBuilder is longer than A.L(), q or r picks the bracket step: w with the o value when
/// the C entry two back is "[", else w(). With neither flag, p is appended. Otherwise PathBuilder
/// is rebuilt from o's text unless q and lw.T allow the bracket step.
/// </summary>
private void AppendPath(string p,bool q,bool r){int ah;bool ao=PathBuilder.M()<=base.A.L().Length;if(!ao){ao=!q&&!r;if(!ao){ah=C.w()-2;
ao=!C.V(ah).Equals("[");if(!ao){PathBuilder.w(C.o(ah));}else{PathBuilder.w();}}else{PathBuilder.s(p);}}else{ao=!q||!lw.T(C,C.w()-1);
if(!ao){ah=C.w()-2;ao=!C.V(ah).Equals("[");if(!ao){PathBuilder.w(C.o(ah));}else{PathBuilder.w();}}else{PathBuilder.N();
PathBuilder.R(o.ToString());}}}
/// <summary>
/// Both tests lead to the same bracket step, so only whether q or r is set matters.
/// </summary>
private void AppendValuePath(string p,bool q,bool r){int ah;bool ao=!q||!lw.T(C,C.w()-1);if(!ao){ah=C.w()-2;ao=!C.V(ah).Equals("[");
if(!ao){ValueBuilder.w(C.o(ah));}else{ValueBuilder.w();}}else{ao=!q&&!r;if(!ao){ah=C.w()-2;ao=!C.V(ah).Equals("[");if(!ao){
ValueBuilder.w(C.o(ah));}else{ValueBuilder.w();}}else{ValueBuilder.s(p);}}}
protected internal override void Yn(){UpdatePathCounts(false);}
/// <summary>
/// Needs MergeEnabled, a nonzero ValueMode, and either PathBuilder matching A.L() in length or
/// A.L() being in d.
/// </summary>
protected internal void UpdatePathCounts(bool p){CT q;string r;int ah;string ao,aq,at,az;int ba,bb;bool bd=MergeEnabled&&ValueMode!=0;if(!bd){}else{
bd=PathBuilder.M()!=base.A.L().Length&&(!w||!this.d.Contains(base.A.L()));if(!bd){bd=!(ValueMode==2);if(!bd){
// Example for ValueMode 2: if the first path is 5 long, every 5-long path (the first included)
// increments counters[0] and shorter ones are skipped. A longer one writes the idPrefix id from
// counters[0] and the IdSuffix id from the incremented counters[1].
q=PathBuilder.M()==0&&w?o:PathBuilder;r=q.ToString();ah=r.Length;if(minPathLength<0){minPathLength=ah;}bd=ah<minPathLength;if(!bd){bd=!(ah==minPathLength);if(!bd){counters[0]++;}
else{bd=!(r.Length+(p?2:0)==base.A.L().Length);if(!bd){
bd=PropertyNameValidator.aE(idPrefix);if(!bd){q.s(idPrefix+IdSuffix);ao=q.ToString();q.H();bd=!avb.ContainsKey(ao);if(!bd){
base.A.R(ao,(string)avb.a(ao),PropertyNameValidator.aC(counters[0]));}else{base.A.R(ao,idPrefix+IdSuffix,PropertyNameValidator.aC(counters[0]));}}
// Neither counter is reset in this branch, so counters[1] keeps rising across counters[0] values.
counters[1]++;q.s(IdSuffix);aq=q.ToString();q.H();bd=!avb.ContainsKey(aq);if(!bd){at=(string)avb.a(aq);
base.A.R(aq,at,PropertyNameValidator.aC(counters[1]));bd=idColumnIndex>=0||!base.A.a().ContainsKey(at);if(!bd){idColumnIndex=(int)base.A.a().a(at);}}
else{base.A.R(aq,IdSuffix,PropertyNameValidator.aC(counters[1]));bd=idColumnIndex>=0||!base.A.a().ContainsKey(IdSuffix);if(!bd){
idColumnIndex=(int)base.A.a().a(IdSuffix);}}
}else{
az=CT.D(r,avq);bd=!CT.s(base.A.L(),az);if(!bd){bd=PropertyNameValidator.aE(idPrefix);if(!bd){ao=base.A.L()+"/"+CT.j(idPrefix+IdSuffix,avq);
bd=!avb.ContainsKey(ao);if(!bd){base.A.R(ao,(string)avb.a(ao),PropertyNameValidator.aC(counters[0]));}else{
base.A.R(ao,idPrefix+IdSuffix,PropertyNameValidator.aC(counters[0]));}}
counters[1]++;aq=az+"/"+CT.j(IdSuffix,avq);bd=!avb.ContainsKey(aq);if(!bd){at=(string)avb.a(aq);
base.A.R(aq,at,PropertyNameValidator.aC(counters[1]));bd=idColumnIndex>=0||!base.A.a().ContainsKey(at);if(!bd){idColumnIndex=(int)base.A.a().a(at);}}
else{base.A.R(aq,IdSuffix,PropertyNameValidator.aC(counters[1]));bd=idColumnIndex>=0||!base.A.a().ContainsKey(IdSuffix);if(!bd){
idColumnIndex=(int)base.A.a().a(IdSuffix);}}}
}}}}else{
// A new path takes the next slot and starts at 0 before the increment, so the first id written for
// it is aC(1).
bd=!(ValueMode==1);if(!bd){bd=counterIndexByPath.ContainsKey(base.A.L());if(!bd){ba=counterIndexByPath.j();bd=ba<counters.Length;if(!bd){
GrowCounters();}counterIndexByPath.w(base.A.L(),ba);counters[ba]=0;
// With the defaults the name is Cg.L's result plus ":_id". A clash with an earlier slot's name
// switches to Cg.h.
counterNames[ba]=Cg.L(base.A.L(),separator,w)+separator+IdSuffix;bd=!w;if(!bd){bb=ba-1;while(bb>=0){bd=!counterNames[ba].Equals(counterNames[bb]);
if(!bd){counterNames[ba]=Cg.h(base.A.L(),separator,w,true)+separator+IdSuffix;break;}bb--;}}}
else{ba=counterIndexByPath.g(base.A.L());}counters[ba]++;bd=!w||!this.d.Contains(base.A.L());if(!bd){aq=base.A.L()+"/"+IdSuffix;}else{
PathBuilder.s(IdSuffix);aq=PathBuilder.ToString();PathBuilder.H();}
bd=!avb.ContainsKey(aq);if(!bd){base.A.R(aq,(string)avb.a(aq),PropertyNameValidator.aC(counters[ba]));}else{
base.A.R(aq,counterNames[ba],PropertyNameValidator.aC(counters[ba]));}}
}}}}
/// <summary>
/// Doubles both arrays (12 to 24 the first time) when a new slot index reaches their length.
/// </summary>
private void GrowCounters(){int p=counters.Length*2;int[]q=new int[p];string[]r=new string[p];int ah=0;while(ah<counterIndexByPath.j()){
q[ah]=counters[ah];r[ah]=counterNames[ah];ah++;}counters=q;counterNames=r;}}}
