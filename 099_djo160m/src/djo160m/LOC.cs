/*
 * A tree node with a name, namespace declarations, attributes and a doubly linked list of
 * children, and it resolves path steps against itself. Children are appended at the tail or
 * unlinked in place, and a count is kept in step with the links. Prefixes are resolved by climbing
 * through parent nodes, and each step picks this node, its parent or a child by name, position or
 * attribute.
 */
namespace djo160m{internal sealed class LOC:LCD{private LOC parent;private LOC previous;private LOC next;
/// <summary>
/// cfe holds the LOO declarations that O(string) searches, and w holds the LON attributes that U
/// searches.
/// </summary>
private LOC firstChild;private LOC lastChild;internal LUH cfe;internal LUH w;internal int cfh;internal int d;
internal int T;internal int Q;internal int x;private int childCount;private bool ownsName;private LOS name;
/// <summary>
/// cff records children whose removal was asked for while they were not linked here, and
/// InsertAfter turns away any node found in it. a() returns cfg's text.
/// </summary>
internal LUH cff=new LUH();internal LNC cfg=new LNC(16);internal object cfj=null;internal
LOF cfk=null;public LOC(){cfe=new LUH();w=new LUH();name=new LOS();ownsName=true;}public LOC(LOC parentNode,
string nameA,string nameB,string nameC,string nameD,LUH attributes,LUH namespaces,int number1,int number2,LOF source,int number3){this.parent=parentNode;
// The LOS receives the name strings in the order nameC, nameD, nameA, nameB. The next constructor
// takes a given LOS and clears ownsName.
name=new LOS(nameC,nameD,nameA,nameB);ownsName=true;w=attributes;cfe=namespaces;cfh=number1;T=number2;cfk=source;x=number3;}internal LOC(LOC parentNode,LOS nodeName,
LUH attributes,LUH namespaces,int number1,int number2,LOF source,int number3){this.parent=parentNode;name=nodeName;ownsName=false;w=attributes;cfe=namespaces;cfh=number1;T=number2;x=number3;
cfk=source;}public bool j(LOC child){LOC current=firstChild;while(current!=null){if((object)child==(object)current)return true;
current=current.next;}return false;}public string M(){string result=this.name.U;return result;}public string c(){string result=
this.name.k;return result;}public string G(){string result=this.name.cgo;return result;}public string R(){
// The path is built from the root down, so a node b under a root a gives "/a/b".
string prefixPath="";if(this.parent!=null)prefixPath=this.parent.R();string result=prefixPath+"/"+this.M();return result;}public LOC
O(){LOC result=this.parent;return result;}public void B(LOC parentNode){this.parent=parentNode;}public int j(){int result=childCount;
return result;}public LUH X(){LUH children=new LUH(childCount);LOC current=firstChild;while(current!=null){children.Add(current);current=current.next;
}LUH result=children;return result;}public string O(string key){for(int index=0;index<cfe.G();index++){LOO declaration=(LOO)cfe.O(index);
// A declaration matches by prefix or by URI, and its URI is returned. When nothing matches, the
// parent chain is tried, and an empty string comes back at the root.
if(declaration.y().Equals(key)||declaration.v().Equals(key))return declaration.v();}return(parent!=null)?parent.O(key):"";}public
LOC v(LUO step,bool matchSelf){LOC result=null;string nodeName=step.n();if(nodeName.Equals(".")){result=this;}else if(nodeName.Equals(
"..")){result=parent;}else{int pos=0,end=0;string predicate="";if((pos=nodeName.IndexOf('['))>-1){end=nodeName.IndexOf(']',pos);
// "." gives this node and ".." gives its parent. Otherwise a bracketed predicate is split off, and
// a prefix is replaced by its URI plus a slash, giving null if unresolved. A number picks the nth
// matching child: [2] over children a, b, a for name a counts a, skips b and stops at the third
// child. last()-1 walks backwards and gives the first a. @n='v' strips the quotes and picks the
// first matching child with that attribute. Any other predicate gives null.
predicate=LNw.f(nodeName,pos+1,end).Trim();nodeName=LNw.f(nodeName,0,pos).Trim();}if((pos=nodeName.IndexOf(':'))!=-1)
{string uri=this.O(LNw.f(nodeName,0,pos).Trim());if(uri.Length==0){return null;}if(!uri.
EndsWith("/")){uri+="/";}nodeName=uri+LNw.y(nodeName,pos+1).Trim();}if(nodeName.Length>0&&matchSelf&&!this.t(nodeName))
{return null;}if(predicate.Length>0&&firstChild!=null){if(IsNumber(predicate)){pos=ParseNumber(predicate);if(pos<1||pos>childCount){return
null;}if(!matchSelf){result=firstChild;while(result!=null){if(result.t(nodeName)){pos--;}if(pos==0)break;result=result.next;}}else if(pos
!=1){return null;}}else if(predicate.StartsWith("@")){string attrName="",attrValue="";if((pos=predicate.IndexOf(
'=',1))>1){attrName=LNw.f(predicate,1,pos).Trim();pos++;end=predicate.Length-1;char quote=predicate[end];if(quote=='"'||quote==
'\'')while(pos<=end&&predicate[pos]==quote)pos++;quote=predicate[end];if(quote=='"'||quote=='\'')while(end>=pos&&predicate[end]==quote)end--;attrValue=LNw.f(predicate,
pos,end+1).Trim();}else{attrName=LNw.y(predicate,1).Trim();}if(!matchSelf){result=firstChild;while(result!=null){if(result.t(
nodeName)&&result.U(attrName,attrValue))break;result=result.next;}}else if(!this.U(attrName,attrValue)){return null;}}else if(predicate.StartsWith(
"last()")){end=0;if((pos=predicate.IndexOf('-'))>-1){string offset=LNw.y(predicate,pos+1).Trim();if(IsNumber(
offset))end=ParseNumber(offset);else{return null;}}result=lastChild;while(result!=null){if(result.t(nodeName)){if(end==0)break;end
--;}result=result.previous;}}else return null;}else{if(!matchSelf){result=firstChild;while(result!=null){if(result.t(nodeName))break;
// With matchSelf, the result is this node once its name and predicate have passed. When step.c()
// is true, the chosen node is searched again with matchSelf false, which descends one level. An
// empty name or "*" matches any node.
result=result.next;}}}}if(matchSelf)result=this;return step.c()&&result!=null?result.v(step,false):result;}public bool
t(string nodeName){return nodeName.Length==0||nodeName.Equals("*")?true:name.X(nodeName);}private static bool IsNumber(
string text){for(int index=0;index<text.Length;index++){if(!char.IsDigit(text[index]))return false;}return
true;}private static int ParseNumber(string text){int number=0;for(int index=0;index<text.Length;index++){number=(number*10
)+(text[index]-'0');}return number;}public bool U(string attributeName,string attributeValue){string prefix="";int colon=attributeName.IndexOf(
':');if(colon>=0){prefix=LNw.f(attributeName,0,colon);attributeName=LNw.y(attributeName,colon+1);}for(int index=0;index<w.G();index++){LON
attribute=(LON)w.t(index);if(prefix.Length>0&&!attribute.q().Equals(prefix))continue;if(attribute.M().Equals(attributeName)&&attribute.B().
Equals(attributeValue))return true;}return false;}public void M(LOC child){child.parent=this;InsertAfter(lastChild,child);}private
void InsertAfter(LOC anchor,LOC child){if(cff.IndexOf(child)!=-1)return;childCount++;if(firstChild==null||lastChild==null||
anchor==null)InsertFirst(child);else{LOC following=anchor.next;anchor.next=child;child.previous=anchor;child.next=following;if(following==null)lastChild=child;}}private void InsertFirst(
LOC child){LOC first=firstChild;if(first==null){firstChild=lastChild=child;child.next=child.previous=null;}else{child.next=firstChild;firstChild.previous=child;firstChild=
child;}}public void q(LOC child){if(child.parent!=this)return;if(!j(child)){cff.Add(child);return;}childCount--;
// The neighbours are joined, and firstChild or lastChild moves when the child sat at an end. The
// child's own links and parent are left as they were.
LOC before=child.previous,after=child.next;if(before==null)firstChild=after;else before.next=after;if(after==null)lastChild=before;else after.previous=before;}public
string a(){string result=cfg.ToString();return result;}public override object Clone(){object
result=MemberwiseClone();return result;}}}
