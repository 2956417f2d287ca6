/*
 * Matches element paths against the keys of asn. pv reads source through N and returns when base.A
 * is false; otherwise it scans the keys of asn once, setting B, S and L and filling d for names
 * that hold "[0]". q and v run as elements open and close. fj and fC remap a path through d, check
 * it against asn and write through f.B or f.L. Exceptions in q and v are kept in asl, and both
 * methods return at once while asl is set.
 */
using System.Collections.Generic;using System;using System.Text.RegularExpressions;namespace ljo230d
    {internal  class  YE  :  YD{  public override void pv(IIQ source){N(source,false);if(!base.A){return;}IIr  entries=asn.m();
// A name with an '@' after its first character is split there by ImN, and that suffix is added
// back to both the key and the value stored in d.
while(entries.DE()){string name=(string)entries.DC();  string suffix="";int at=name.IndexOf('@');  if(at>0){suffix=ImN.e(name,at);name=ImN.H(name,0,at);}
// A '[' at position 0 does not count. For "a[0]/b[0]" the first "[0]" is at 1, which is below 9 -
// 3, so L is set and the trailing "[0]" is cut from the value put in d. A lone "a[0]" gives 1,
// which is not below 1, so nothing is added to d.
if(!this.B&&name.EndsWith("]")){  this.B=true;}  if(name.IndexOf('[')  >0){  S=true;  if(name.IndexOf("[0]")<
name.Length-3){  L=true;  string key;key=vE.xE(name,"[0]","");if(name.EndsWith("[0]")){name=ImN.H(name,0,name.Length-3);}d.K(key+suffix,name+suffix);}}
}}public override void q(string ns,string localName,string qualifiedName,bool isEmpty){if(asl!=null){return;}
C=false;A=D.ToString();base.q(ns,localName,qualifiedName,isEmpty);if(!f.d()){return;}try{if(T.P()>f.P().Length){
if(c.P(c.i()-2)>0&&A.Length>f.P().Length&&(base.L!=null||base.C.ContainsKey(A))){
T.F("["+c.P(c.i()-2)+"]/"+atb);}else{T.V(atb);}}else{T.F();
T.F(D.ToString());}C=true;fq();}catch(Exception e){asl=e;}}
public override void v(string ns,string localName,string qualifiedName,bool isEmpty){if(asl!=null){return;}try{base.v(ns,localName,qualifiedName,isEmpty);T.Y();
}catch(Exception e){asl=e;}}protected internal override void fq(){if(!f.d()){base.fq();return;}
if(!C){return;}int count=asw.r();for(int index=0;index<count;index++){string path;if((c.c()>0)&&(D.P()>f.P().Length)&&base.C.
ContainsKey(D.ToString())){T.x(c.c());T.K(asw.r(index));path=T.ToString();T.Y();T.Y();}else{T.K(asw.r(index));
path=T.ToString();T.Y();}base.m(path,index);fC(path,asw.r(index),asw.T(index));}} 
protected internal override void pk(string b){fj(b,false);}protected internal override void fj(string text,
bool handled){string path=T.ToString();if(L&&d.ContainsKey(path)){path=d.o(path);}if(this.B){
 string indexed=path+"["+c.c()+"]";if(asn.ContainsKey(indexed)){f.B(indexed,(string)asn.K(indexed),asp?null:base.d.ToString());
 }}if(handled){return;}if(S&&asn.ContainsKey(path)){f.B(path,(string)asn.K(path),asp?null:base.d.ToString());
 if(path.IndexOf('[')>0){base.fj(text,true);}return;}if(aso&&f.d()){if(this.o&&D.a()){base.fj(text,false);return;}
 if(!(base.A&&asn.ContainsKey(path))){f.L(path,asp?null:base.d.ToString());}else{base.fj(text,false);return;}}
 base.fj(text,true);}protected internal override void fC(string path,string attributeName,string attributeValue){if(L&&
d.ContainsKey(path)){path=d.o(path);}if(this.B){string indexed=ImN.H(path,0,path.LastIndexOf('@'))+"["+c.c()+
"]@"+attributeName;if(asn.ContainsKey(indexed)){f.B(indexed,(string)asn.K(indexed),attributeValue);}}if(S&&asn.ContainsKey(path))
{f.B(path,(string)asn.K(path),attributeValue);if(path.IndexOf("[")>0){D.K(attributeName);string full=D.ToString();
D.Y();base.l(full,attributeName,attributeValue,true);}return;}if(aso&&f.d()){f.L(path,attributeValue);}else if(base.A){D.K(attributeName);
string full=D.ToString();D.Y();base.l(full,attributeName,attributeValue,true);}}}}
