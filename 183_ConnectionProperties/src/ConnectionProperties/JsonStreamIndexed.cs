/*
 * Adds keyed capture to JsonStreamBase. YG adds paths that are mapped in avb, or that match h via
 * CT.c, to elementKeys, and Yn keeps the next text in pendingKey. YW on "]" or "}" passes
 * elementKeys.P() and g() to A.R, or g() to awq for a pending outer capture. With awe set,
 * remainingKeys starts with every avb key, and fm removes each one seen until R() reaches 0.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
namespace ConnectionProperties{internal class JsonStreamIndexed:JsonStreamBase{private bool forceTracking=false;private bool keepAllPending=false;
/// <summary>
/// Setting remainingKeys to null, as TrackMappedKey does on each add, stops removals in fm while
/// trackRemaining stays on.
/// </summary>
private bool resetNested=false;private bool useOverrideMap=false;private bool pendingOuterCapture=false;private PropertyMap remainingKeys=null;
private lf elementKeys=new lf();private string pendingKey=null;private bool retainOnReset=true;private bool trackRemaining=false;
private bool includePathBuilder=false;private bool includeIndexedPath=false;private PropertyMap overrideMap=null;
/// <summary>
/// Set only while base.YW runs inside YW; the finally clears it together with pendingKey.
/// </summary>
internal bool HasPendingKey=false;public JsonStreamIndexed(ContextHandle q):base(q){}
/// <summary>
/// retainOnReset defaults to true, so YB drops remaining-key tracking only once it is cleared.
/// </summary>
public override void YB(ItemList2<string>q){base.YB(q);bool r=retainOnReset;if(!r){trackRemaining=false;r=remainingKeys==null;if(!r){
remainingKeys.Clear();remainingKeys=null;}}}
public override void YV(PropertyMap q){base.YV(q);ChildIterator r;bool ah=!awe;if(!ah){remainingKeys=new PropertyMap(avb.R());r=avb.U();
while(r.Xm()){remainingKeys.j((string)r.oz(),"");}trackRemaining=true;}else{trackRemaining=false;}}
public override void Yn(string q){bool ah=G==null;if(!ah){}else{base.Yn(q);try{ah=elementKeys.w();if(!ah){pendingKey=q;}}catch(
System.Exception r){G=r;}}}
/// <summary>
/// A path that passes CT.c against h (with awt false, h.L() positive and H or axb set) is added at
/// once and flagged for outer capture. Otherwise YG continues only with A.x() or forceTracking.
/// </summary>
public override void YG(string q){string r;bool ah;string ao;bool at=G==null;if(!at){}else{base.YG(q);q=this.O(q);r=o.ToString();
at=awt||h.L()<=0||!this.H&&!axb||!CT.c(h,r);if(!at){elementKeys.a(r);trackRemaining=true;pendingOuterCapture=true;}else{
at=A.x()||forceTracking;if(!at){return;}at=!this.H||o.M()!=A.L().Length||lw.K(C,C.w()-1);if(!at){return;}}
// ah carries resetNested and o.y(A.L()) into the Track methods, where it lets them call K on
// elementKeys before adding.
ah=resetNested&&o.y(A.L());try{at=!this.H&&!axb;if(!at){ao=o.ToString();at=!useOverrideMap;if(!at){TrackOverrideKey(ao,ah);
at=!includePathBuilder;if(!at){TrackOverrideKey(PathBuilder.ToString(),false);at=!includeIndexedPath;if(!at){
PathBuilder.w(C.o(C.w()-1));TrackOverrideKey(PathBuilder.ToString(),false);PathBuilder.H();}}UpdateKeyDepth();}at=!trackRemaining;
if(!at){TrackMappedKey(ao,ah);UpdateKeyDepth();}}}catch(System.Exception aq){G=aq;}}}
/// <summary>
/// An outer capture goes to awq once, after which pendingOuterCapture clears. Other closed keys
/// take their name from overrideMap when it is enabled and maps them, else from avb.
/// </summary>
public override void YW(string q){string r;bool ao=G==null;if(!ao){}else{r=this.O(q);try{try{ao=elementKeys.w();if(!ao){
ao=!r.Equals("]");if(!ao){elementKeys.E();ao=!elementKeys.s();if(!ao){ao=!pendingOuterCapture||!CT.c(h,elementKeys.P());if(!ao){
awq=elementKeys.g();pendingOuterCapture=false;}else{ao=!useOverrideMap||!overrideMap.ContainsKey(elementKeys.P());if(!ao){
A.R(elementKeys.P(),(string)overrideMap.a(elementKeys.P()),elementKeys.g());}else{A.R(elementKeys.P(),(string)avb.a(elementKeys.P()),
elementKeys.g());}}elementKeys.K();awo=false;}}
else{ao=!r.Equals("}");if(!ao){elementKeys.F();ao=!elementKeys.s();if(!ao){ao=!pendingOuterCapture||!CT.c(h,elementKeys.P());if(!ao){
awq=elementKeys.g();pendingOuterCapture=false;}else{ao=!useOverrideMap||!overrideMap.ContainsKey(elementKeys.P());if(!ao){
A.R(elementKeys.P(),(string)overrideMap.a(elementKeys.P()),elementKeys.g());}else{A.R(elementKeys.P(),(string)avb.a(elementKeys.P()),
elementKeys.g());}}elementKeys.K();}}
else{ao=!PropertyNameValidator.aE(r)&&(C.a()==0||C.a()==1);if(!ao){ao=elementKeys.s();if(!ao){elementKeys.K(r,pendingKey);
HasPendingKey=true;}}}}}
base.YW(q);}catch(System.Exception ah){G=ah;}}finally{pendingKey=null;HasPendingKey=false;}}}
/// <summary>
/// With a pending key, trackRemaining and EndsWithIndex, both builders extended by the last C entry
/// are looked up in avb, and base.fm is skipped.
/// </summary>
protected internal override void fm(string q){int r;string ah,ao,aq,at,az;bool ba=!HasPendingKey||!PropertyNameValidator.aE(q);if(!ba){
ba=!trackRemaining||!EndsWithIndex;if(!ba){r=C.w()-1;PathBuilder.w(C.o(r));ah=PathBuilder.ToString();PathBuilder.H();
ba=!avb.ContainsKey(ah);if(!ba){A.R(ah,(string)avb.a(ah),awb);}r=C.w()-1;ValueBuilder.w(C.o(r));ao=ValueBuilder.ToString();
ValueBuilder.H();ba=!avb.ContainsKey(ao);if(!ba){A.R(ao,(string)avb.a(ao),awb);}}else{
ba=overrideMap==null||overrideMap.ContainsKey(PathBuilder.ToString());if(!ba){base.fm(q);}}}else{ba=!trackRemaining;if(!ba){
// Removal covers o's text and, with HasBracketKey, both builders' text. base.fm runs on every call
// outside the pending-key branch.
ba=keepAllPending||!trackRemaining||remainingKeys==null||!(remainingKeys.R()>0);if(!ba){aq=o.ToString();ba=!remainingKeys.ContainsKey(aq);
if(!ba){remainingKeys.Remove(aq);}ba=!HasBracketKey;if(!ba){at=PathBuilder.ToString();ba=!remainingKeys.ContainsKey(at);if(!ba){
remainingKeys.Remove(at);}az=ValueBuilder.ToString();ba=!remainingKeys.ContainsKey(az);if(!ba){remainingKeys.Remove(az);}}
ba=!(remainingKeys.R()==0);if(!ba){remainingKeys=null;trackRemaining=false;}}}base.fm(q);}}
/// <summary>
/// A mapped path is added unless elementKeys.P() already starts with it and r is false. An unmapped
/// one is retried with "/" and lw.Y appended when r or elementKeys.w() holds and axb or lw.K
/// allows. With HasBracketKey, mapped builder texts are added unless CT.s matches P().
/// </summary>
private void TrackMappedKey(string q,bool r){bool ah;string ao,aq;bool at=!avb.ContainsKey(q);if(!at){
ah=elementKeys.w()||!elementKeys.P().StartsWith(q);at=!ah&&!r;if(!at){at=!r||elementKeys.w()||!o.y(elementKeys.P());if(!at){
elementKeys.K();}elementKeys.a(q);remainingKeys=null;}}else{at=!r&&!elementKeys.w()||!axb&&!lw.K(C,C.w()-1)||
!avb.ContainsKey(q+"/"+lw.Y);if(!at){q=q+"/"+lw.Y;at=!r||elementKeys.w()||!CT.s(q,elementKeys.P());if(!at){elementKeys.K();}
elementKeys.a(q);remainingKeys=null;}}at=!HasBracketKey;if(!at){ao=PathBuilder.ToString();at=!avb.ContainsKey(ao);if(!at){
at=!elementKeys.w()&&CT.s(elementKeys.P(),ao);if(!at){elementKeys.a(ao);remainingKeys=null;}}aq=ValueBuilder.ToString();
at=!avb.ContainsKey(aq);if(!at){at=!elementKeys.w()&&CT.s(elementKeys.P(),aq);if(!at){elementKeys.a(aq);remainingKeys=null;}}}}
/// <summary>
/// When elementKeys.w() is false, passes y(C.w()-2, null) to O when H is set, or else to g when axb
/// is set.
/// </summary>
private void UpdateKeyDepth(){bool q=elementKeys.w();if(!q){q=!this.H;if(!q){elementKeys.O(y(C.w()-2,(string)null));}else{q=!axb;if(!q){
elementKeys.g(y(C.w()-2,(string)null));}}}}
/// <summary>
/// Uses the same add rule as TrackMappedKey, for keys found in overrideMap.
/// </summary>
private void TrackOverrideKey(string q,bool r){bool ah=!overrideMap.ContainsKey(q);if(!ah){ah=!elementKeys.w()&&CT.s(elementKeys.P(),q);
if(!ah){ah=!r||elementKeys.w()||!o.y(elementKeys.P());if(!ah){elementKeys.K();}elementKeys.a(q);}}}}}
