/*
 * Turns a stream of tokens into path and value pairs. fv handles each opening token: it takes a
 * path from aly or c, passes it to u.x and, when x is set, to v.K as "object" or "array". fE
 * handles closing brackets and value tokens and hands path and value pairs to fO, which calls k.L.
 * fC, fv and fE catch exceptions into alm instead of throwing them, and fv ignores every token
 * once alm is set.
 */
using System;using System.Linq;using System.Collections.Generic;using System.Collections;using System.Text;
using System.Text.RegularExpressions;namespace ljo230d{internal class SB:SQ{
public override uav<string,string>ff(){ uav<string,string>result=k.e();
// fZ always throws Fa, so no element map can be given to this class.
return result;}public override void fZ(IIQ map){throw new Fa("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
}public override void py(bool enabled){base.py(enabled);c.e(enabled);}public override void fC(string text){base.fC(text);try{bool inArray=u.N();if (!inArray){g.OG(text);
}}catch (System.Exception ex){alm=ex;}}
public override void fv(string token){if(alm!=null){return;}
base.fv(token);token=this.FF(token);if(!k.d()){return;}
if(amb&&D&&aly.P()==k.P().Length){return;}
try{string path;
if(u.N()){
 if(this.a&&!this.K){if(aly.P()>k.P().Length){path=aly.ToString();u.x(path);if(x){this.v.K(path,"object");}}}
 else if(D){if(aly.P()>k.P().Length){path=aly.ToString();u.x(path);if(x){this.v.K(path,"array");}
  if(HasLimit()){if(c.P()>0){c.V(this.B(ami.T()-2,(string)null));}else{c.F(path);}}}}}
else if(c.P()>0){
 // The index starts at ami.T()-2 and moves down while SE.N(ami, index) holds; if the entry found
 // there passes IsWithinLimit, a "[" entry adds its index through c.x and any other entry calls
 // c.m.
 if(D||this.a){int index=ami.T()-2;while(SE.N(ami,index)){index--;}
  if(IsWithinLimit(ami.i(index))){if(ami.u(index).Equals("[")){c.x(ami.i(index));}else{c.m();}
   if(u.m()<2){if(this.a&&!this.K){path=c.ToString();u.x(path);if(x){this.v.K(path,"object");}}
    else if(D&&HasLimit()){path=c.ToString();u.x(path);if(x){this.v.K(path,"array");}}}}
  else{c.F();}}
 else{c.V(token);}}
if(!u.N()){if(D){u.J(this.B(ami.T()-2,(string)null));}else if(this.a){u.o(this.B(ami.T()-2,(string)null));}}
}catch (System.Exception ex){alm=ex;}}
public override void fE(string f){try{try{string token=this.FF(f);bool isValue=vE.qq(token);int index;
if(!u.N()){
 if(token.Equals("]")){u.r();if(u.F()){fO(u.P(),u.J());u.Y();ame=false;}}
 else if(token.Equals("}")){u.a();if(u.F()){fO(u.P(),u.J());u.Y();}}
 else if(isValue||(ami.s()!=0&&ami.s()!=1)){
  if(u.m()<2&&c.P()>0){if(isValue){index=ami.i(ami.T()-1);if(IsWithinLimit(index)){c.x(index);fO(c.ToString(), alw);c.Y();}}
   else{fO(c.ToString(), alw);}}
  if(!u.F()){u.e(token,g.ToString());}}}
else{if(isValue&&aly.P()==k.P().Length){index=ami.i(ami.T()-1);
 if(IsWithinLimit(index)){aly.x(index);fO(aly.ToString(), alw);aly.Y();}}}
if(!isValue){c.Y();}base.fE(f);}catch (System.Exception ex){alm=ex;}}finally{g.Y(0);}}
protected internal override void pf(string value){string path=aly.ToString();if(!amf&&als.o()>0&&YH.r(als,path)){W=alw;}
if(k.d()&&u.N()){k.L(path,alw);}}protected internal virtual void fO(string path,string value){k.L(path,value);}
/// <summary>
/// HasLimit is false only when y is zero, and IsWithinLimit then fails for every index of zero or
/// more; a negative y passes all indexes, and y = 3 passes 0, 1 and 2 but not 3.
/// </summary>
private bool HasLimit(){ bool result=!(y==0);return result;}
private bool IsWithinLimit(int index){ bool result=y<0||index<y;return result;}}}
