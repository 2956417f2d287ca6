/*
 * Turns a stream of XML parse events into table rows. U builds the parser wrapper dic with this
 * object as its event target and sets the row paths and column mappings; F or G then feed markup.
 * The start-element, text and end-element callbacks (yA, dT, yN) track the current element path
 * and decide which column gets each element or attribute value. Rows are buffered in dgq as lists
 * indexed by column slot, with x mapping each column key to its slot, and nested rows found inside
 * a row are merged with a copy of their parent row. J or Iz ends the input, and FlushRows passes
 * the buffered rows to the context dib and the handler did. Setters for nested paths, fragment and
 * aggregate mappings feed the has* flags only if called before U, and errors caught inside
 * callbacks are kept in die and thrown by the next F, G or J call.
 */
namespace ralvetro{internal class UDj:UwB,UDU{public static string B="xml";public static string L="json";private mXh columnMappings;
private mXh extraMappings;
private mXh aggregateMappings;
private mXh fragmentMappings;
protected internal string dhe;
protected internal string k;
protected internal string dhf;
private UDz xmlFragment;
private UDB jsonFragment;
protected internal wgo dib;
internal UwT dic;
protected internal UVa did;
protected internal System.Exception die;
/// <summary>
/// Null accepts any input; otherwise F and G reject a content type that does not contain "xml".
/// </summary>
private string contentType=null;
private string charset="utf-8";
/// <summary>
/// Values of mapped paths met outside any row, keyed by column name; ApplyPendingValues copies each
/// list into every buffered row.
/// </summary>
protected internal wez<string,mXX<string>>X=new wez<string,mXX<string>>();
private mXc rowPaths=new mXc();
private mXc nestedRowPaths=new mXc();
private mXc wildcardRowPaths=new mXc();
private string separator=",";
private static int FragmentXml=0;
private static int FragmentJson=1;
private int fragmentFormat=FragmentXml;
private bool rawRowMode=false;
private bool autoColumns=true;
private bool indexRepeats=true;
private char nameSeparator='_';
private string columnPrefix=null;
private bool trackRepeatOrder=false;
private bool addRepeatElementName=false;
private string repeatElementNameColumn="xml:repeatElementName";
private bool lowerCaseNames=true;
/// <summary>
/// Zero or less means rows stay buffered until J; above zero, yN flushes once more than this many
/// rows are buffered.
/// </summary>
private int batchSize=-1;
private bool keepBrackets=false;
private bool includeParentRows=true;
private bool leafColumnsOnly=false;
private bool preserveWhitespace=true;
private bool ignoreRepeatedValues=false;
/// <summary>
/// Maps each column key to its slot in every row list; SetValue hands out slots in first-seen
/// order.
/// </summary>
protected internal mXh x=new mXh();
/// <summary>
/// dgq holds finished rows, dgr the nested rows collected inside the current row, dgs the current
/// row and w the current nested row.
/// </summary>
protected internal wzz dgq=new wzz();
protected internal wzz dgr=new wzz();
protected internal wzz dgs=new wzz();
protected internal wzz w=new wzz();
/// <summary>
/// Text of the current element, cleared at every start and end tag.
/// </summary>
protected internal mXR dgt=new mXR();
protected internal bool s=false;
protected internal UnX dgu=new UnX();
/// <summary>
/// dgv is the path with sibling indexes such as [1], dgw the plain path, and dgx the path under a
/// wildcard row. The int stacks below keep each builder's length before the current element was
/// appended, so yN can cut the path back.
/// </summary>
protected internal mXR dgv=new mXR(1024);
protected internal mXR dgw=new mXR(1024);
protected internal mXR dgx=new mXR(1024);
protected internal int[]dgy=new int[64];
protected internal int[]dgz=new int[64];
protected internal int[]dha=new int[64];
/// <summary>
/// Index of the current element in those stacks; -1 before the root element.
/// </summary>
private int depth=-1;
/// <summary>
/// Normalized aggregate keys whose original text held "[0]"; these keys do not match as plain
/// paths, only through the aggregate path.
/// </summary>
private mXh zeroIndexedKeys=new mXh();
protected internal string dhc="";
private string currentAggregatePath="";
/// <summary>
/// V is true while inside a row element, and dhg is true while inside a nested row element.
/// </summary>
protected internal bool V=false;
protected internal bool dhg=false;
/// <summary>
/// Aggregate buffers whose values are joined by separator: dhh for values outside any row, dhi for
/// the current row, dhj for the current nested row.
/// </summary>
internal wez<string,mXR>dhh=new wez<string,mXR>();
internal wez<string,mXR>dhi=new wez<string,mXR>();
internal wez<string,mXR>dhj=new wez<string,mXR>();
private string attributeFilter="";
private bool capturingFragment=false;
/// <summary>
/// Path of the current element inside the captured fragment; dhn stacks its lengths the same way
/// the int stacks do for the main paths.
/// </summary>
private mXR fragmentPath=new mXR(1024);
protected internal mXX<int>dhn=new mXX<int>();
/// <summary>
/// One name-to-count map per element level for sibling indexing; dhp is the current level, and dhr
/// is the index given to the current element.
/// </summary>
protected internal fQU<mXh>dho=new fQU<mXh>();
protected internal int dhp=0;
protected internal int dhq=0;
protected internal int dhr=0;
protected internal bool dhs=false;
private string rowElementName="";
private mXh parentPaths=new mXh();
private bool hasNestedRows=false;
private bool hasWildcardRows=false;
private bool hasColumnMappings=false;
private bool hasExtraMappings=false;
private bool hasFragmentMappings=false;
private bool hasAggregateMappings=false;
private bool hasAttributeFilters=false;
/// <summary>
/// pendingValuesFrom is 1 after a batch held back a row that already got the pending values, so
/// ApplyPendingValues starts after that row.
/// </summary>
private bool pendingValuesApplied=false;
private int pendingValuesFrom=0;
private mXh columnIndexes=new mXh();
internal fQU<wjj>dif=null;
/// <summary>
/// Row slots that hold an explicit null, with dih true while the list is non-empty; SetValue uses
/// them to tell a stored null from an unset slot.
/// </summary>
internal mXX<int>dig=new mXX<int>();
internal bool dih=false;
/// <summary>
/// The context is required because FlushRows asks it for every row item.
/// </summary>
public UDj(wgo context){bool hasContext=!(context==null);if(!hasContext){throw new Ucw("RSBXmlBase","The context must be specified for RSBXmlBase to create items.");}
dib=context;}
/// <summary>
/// An empty row path gives an empty list, which U treats as a single row at the document root.
/// </summary>
public void S(mXh mappings,string rowPath,bool autoCreate){fQU<string>paths=new fQU<string>();bool isEmpty=rowPath.Length<=0;if(!isEmpty){paths.Add(rowPath);}
U(mappings,paths,autoCreate);}
public void U(mXh mappings,fQU<string> rowPathList,bool autoCreate){dic=new UwT((UwB)this);dic.i(false);dic.D(false);dic.fo("CacheContent=False");dic.fo("Charset="+charset);dic.fo("StringProcessingOptions=1");dic.fo("DisableEvalEntityEvent=True");dic.fo("PreserveWhitespace="+preserveWhitespace);autoColumns=autoCreate;columnMappings=K(mappings,null,true);string path;bool check=rowPathList.gc()!=0&&!rowPathList.Ql(0).Equals("/");if(!check){rowPaths.Add("/");dhe="/";this.V=true;}else{
mXI<string> items=rowPathList.U();try{while(items.MoveNext()){
path=items.get_Current();check=!path.EndsWith("/*");if(!check){this.wildcardRowPaths.Add(path);}else{rowPaths.Add(Nk(path));}}}
finally{check=items==null;if(!check){((System.IDisposable)items).Dispose();}}}
// Clears the buffers and caches the has* flags from the current mappings and nested paths.
dgq.Clear();dgr.Clear();dif=null;pendingValuesApplied=false;pendingValuesFrom=0;hasNestedRows=nestedRowPaths.Y()>0;hasWildcardRows=this.wildcardRowPaths.Y()>0;hasColumnMappings=columnMappings!=null&&columnMappings.e()>0;hasExtraMappings=extraMappings!=null&&extraMappings.e()>0;hasFragmentMappings=fragmentMappings!=null&&fragmentMappings.e()>0;hasAggregateMappings=aggregateMappings!=null&&aggregateMappings.e()>0;}
/// <summary>
/// Feeds a chunk of markup to the parser, which calls back yA, dT and yN. An error kept from an
/// earlier callback is thrown first. Parser errors whose message contains "Invalid XML" get the
/// "Expected xml" wording, and any other error becomes a Ucw with code "500".
/// </summary>
public void F(char[] buffer,int offset,int count){this.ThrowPendingError();bool check=contentType==null||contentType.Contains("xml");object[] args;if(!check){string code="500";string message="Invalid XML markup. Expected xml, but instead found [{0}].";args=new object[1];args[0]=contentType;throw UDT.M(code,message,args);}try
{dic.i(buffer,offset,count);}
catch(System.Exception ex){check=!UnV.wA(ex).Contains("Invalid XML");if(!check){string errorCode="500";string errorMessage="{0} Expected xml, but could not parse the response.";args=new object[1];args[0]=UnV.wA(ex);throw UDT.M(errorCode,errorMessage,args);}
throw new Ucw("500",UnV.wA(ex));}}
/// <summary>
/// Same content-type check and error wrapping as F, for a whole string.
/// </summary>
public void G(string text){this.ThrowPendingError();bool check=contentType==null||contentType.Contains("xml");object[] args;if(!check){string code="500";string message="Invalid XML markup. Expected xml, but instead found [{0}].";args=new object[1];args[0]=contentType;throw UDT.M(code,message,args);}try
{dic.fp(text);}
catch(System.Exception ex){check=!UnV.wA(ex).Contains("Invalid XML");if(!check){string errorCode="500";string errorMessage="{0} Expected xml, but could not parse the response.";args=new object[1];args[0]=UnV.wA(ex);throw UDT.M(errorCode,errorMessage,args);}
throw new Ucw("500",UnV.wA(ex));}}
/// <summary>
/// With the "/" root row, yN never closes the row, so its values reach dgq only here. The parser is
/// disposed afterwards, so U must run again before more input.
/// </summary>
public void J(){this.ThrowPendingError();wzz row;bool check=dgs.U()<=0;if(!check){row=new wzz();row.e(dgs);dgq.Add(row);dgs.Clear();}
FlushRows(false);check=dic==null;if(!check){dic.Dispose();dic=null;}}
/// <summary>
/// Raw mode makes FlushRows hand rows over unchanged and skips the UnV.Qi name cleanup in
/// BuildColumnIndexes.
/// </summary>
public void q(bool value){rawRowMode=value;}
public bool U(){bool value=rawRowMode;return value;}
public void D(string value){contentType=value;}
/// <summary>
/// When set, namespace prefixes (dhc) are added to sibling counts, fragment paths and automatic
/// column names.
/// </summary>
public void W(bool value){dhs=value;}
/// <summary>
/// Nested row paths are normalized the same way as mapping keys, so they can be compared with the
/// plain element path.
/// </summary>
public void S(string path){nestedRowPaths.Add(Nk(path));}
public void Z(fQU<string> paths){string path;
mXI<string> items=paths.U();bool check;try{while(items.MoveNext()){
path=items.get_Current();nestedRowPaths.Add(Nk(path));}}
finally{check=items==null;if(!check){((System.IDisposable)items).Dispose();}}}
/// <summary>
/// Fragment mapping keys are stored as given, without normalizing through Nk.
/// </summary>
public void NI(mXh mappings){fragmentMappings=mappings;}
/// <summary>
/// Aggregate keys are normalized, and keys written with "[0]" are recorded in zeroIndexedKeys.
/// </summary>
public void NN(mXh mappings){aggregateMappings=J(mappings,zeroIndexedKeys);}
public void Nf(bool value){trackRepeatOrder=value;}
public void NA(UVa handler){did=handler;}
/// <summary>
/// Backslashes become '/', a leading '/' is ensured, one trailing '/' is removed and "[0]" is
/// deleted; "a/b/" gives "/a/b", and "/a/b[0]/c" gives "/a/b/c". Only paths that still contain ':',
/// '[' or "//" are rebuilt by segment. Each segment drops its text up to the first ':'. The last
/// segment keeps its bracket predicate after UnV.Km removes the whitespace and "&amp;quot;" pattern
/// from it, and earlier segments keep their brackets unchanged.
/// </summary>
public string Nk(string path){string[]parts;int i,colon;string part;int bracket;string predicate,result;bool check=path.Length>0;if(!check){result="";}
else{path=UnV.Kt(path,"\\","/");check=path.StartsWith("/");if(!check){path="/"+path;}
check=!path.EndsWith("/");if(!check){path=mXS.D(path,0,path.Length-1);}
path=UnV.Kt(path,"[0]","");check=path.IndexOf(':')!=-1||path.IndexOf('[')!=-1||!(path.IndexOf("//")==-1);if(!check){result=path;}
else{parts=UnV.Ck(path,"/");path="";i=0;while(i<parts.Length){check=UnV.QF(parts[i]);if(!check){colon=parts[i].IndexOf(':');part=parts[i];check=i!=parts.Length-1||!(parts[i].IndexOf('[')>0);if(!check){bracket=parts[i].IndexOf('[');path=path+"/"+mXS.D(part,colon+1,bracket);predicate=UnV.Km(mXS.M(part,bracket),"\\s+|&quot;","");path+=predicate;}else{path=path+"/"+mXS.D(part,colon+1,part.Length);}}
i++;}
result=path;}}return result;}
public mXh J(mXh mappings,mXh indexedKeys){mXh result=K(mappings,indexedKeys,false);return result;}
/// <summary>
/// Returns a new map keyed by normalized path, and null mappings give an empty map. With
/// detectFilters, a key whose last segment contains "[@" turns on hasAttributeFilters, which makes
/// yA build filter suffixes.
/// </summary>
public mXh K(mXh mappings,mXh indexedKeys,bool detectFilters){mXh normalized=new mXh();mXw keys;string key,value,path;mXh result;bool check=!(mappings==null);if(!check){result=normalized;}
else{keys=mappings.C();while(keys.El()){
key=(string)keys.Ey();value=(string)mappings.K(key);path=Nk(key);normalized.M(path,value);check=indexedKeys==null||!(key.IndexOf("[0]")>0);if(!check){indexedKeys.M(path,key);}
check=!detectFilters||hasAttributeFilters||!mXS.M(path,path.LastIndexOf('/')).Contains("[@");if(!check){hasAttributeFilters=true;}}
result=normalized;}return result;}
/// <summary>
/// A kept Ucw is rethrown as it is; any other kept exception is wrapped.
/// </summary>
private void ThrowPendingError(){bool check=die==null;if(!check){check=!(die is Ucw);if(!check){throw(Ucw)die;}
throw new Ucw("XML parsing error.",UnV.wA(die));}}
/// <summary>
/// Each key in x gets the value of the first mapping that holds it (column, extra, fragment, then
/// aggregate), or else the key itself. Outside raw mode, each part around '@' goes through UnV.Qi.
/// Names are lower-cased only in raw mode with lowerCaseNames set, and columnPrefix is added to
/// names without ':'. The first key that produces a name keeps its index, and columnIndexes
/// persists across flushes.
/// </summary>
private mXh BuildColumnIndexes(){mXw keys=x.C();mXh result;while(keys.El()){
string path=(string)keys.Ey();int index=(int)x.K(path);string name;string[]parts;mXR builder;int i;bool check=!hasColumnMappings||!columnMappings.ContainsKey(path);if(!check){name=(string)columnMappings.K(path);}
else{check=!hasExtraMappings||!extraMappings.ContainsKey(path);if(!check){name=(string)extraMappings.K(path);}
else{check=!hasFragmentMappings||!fragmentMappings.ContainsKey(path);if(!check){name=(string)fragmentMappings.K(path);}
else{check=!hasAggregateMappings||!aggregateMappings.ContainsKey(path);if(!check){name=(string)aggregateMappings.K(path);}
else{name=path;}}}}check=U();if(!check){check=name.IndexOf('@')<=0;if(!check){parts=UnV.Ck(name,"@");builder=new mXR();i=0;while(i<parts.Length){builder.fV(UnV.Qi(parts[i]));check=i>=parts.Length-1;if(!check){builder.fV("@");}
i++;}
name=builder.ToString();}else{name=UnV.Qi(name);}}
check=UnV.QF(columnPrefix)||!(name.IndexOf(':')<0);if(!check){name=columnPrefix+":"+name;}
check=!lowerCaseNames||!U();if(!check){name=name.ToLower();}
check=columnIndexes.ContainsKey(name);if(!check){columnIndexes.M(name,index);}}
result=columnIndexes;return result;}
/// <summary>
/// Values seen outside any row (X) and document-level aggregates (dhh) are copied into every
/// buffered row, except a row held back by the last batch, which already has them. The flag stops
/// a second pass over the same rows until a batch clears the buffer.
/// </summary>
private void ApplyPendingValues(){int row;mXw keys;string column;bool check=!pendingValuesApplied;if(!check){return;}
row=pendingValuesFrom;pendingValuesFrom=0;while(row<dgq.U()){
// dig is cleared for each row because its slot indexes refer to the row being filled.
dig.Clear();keys=X.p();while(keys.El()){
column=(string)keys.Ey();foreach(string value in X.F(column)){
this.SetValue((wzz)dgq.X(row),column,value);}}
check=!hasAggregateMappings;if(!check){keys=dhh.p();while(keys.El()){
column=(string)keys.Ey();this.SetValue((wzz)dgq.X(row),column,dhh.F(column).ToString());}}
row++;}
pendingValuesApplied=true;}
/// <summary>
/// Batching needs both a handler and a positive batchSize; the items are then collected in dif and
/// passed to did.@do together. Otherwise each row goes to did.dB, or to dib.rj when there is no
/// handler. keepLast holds back the newest row and is ignored when nothing is buffered.
/// </summary>
private void FlushRows(bool keepLast){int batched;if(did==null||batchSize<=0){batched=0;}
else{batched=1;}
bool useBatch=batched!=0;ApplyPendingValues();mXh columns=this.BuildColumnIndexes();object lastRow;int count,row;wjj item,values;mXw keys;wzz rowValues;int size;string column;int index;mXw columnKeys;bool check=!useBatch;if(!check){dif=new fQU<wjj>();}
lastRow=null;count=dgq.U();check=!(count==0);if(!check){keepLast=false;}
check=!keepLast;if(!check){lastRow=dgq.X(dgq.U()-1);count--;}
row=0;while(row<count){
// Raw mode hands the item the whole slot list and the name-to-index map. Otherwise a values object
// gets one entry for each named column whose slot lies inside the row: a list slot goes through Aj
// and a single value through AI.
check=!useBatch;if(!check){item=dib.rd();}
else{item=dib.rP();}check=!U();if(!check){item.mz(true);item.fy((wzz)dgq.X(row));item.fc(columns);}else{item.mr("*");values=dib.rd();keys=columns.C();rowValues=(wzz)dgq.X(row);size=rowValues.U();while(keys.El()){
column=(string)keys.Ey();index=(int)columns.K(column);check=index<size;if(!check){continue;}check=!(rowValues.X(index) is wzz);if(!check){values.Aj(column,(wzz)rowValues.X(index));}else{values.AI(column,(string)rowValues.X(index));}}
item.mE(values);}
check=!(did==null);if(!check){dib.rj();}else{check=useBatch;if(!check){did.dB(dib);}else{dif.Add(item);}}
row++;}
check=!useBatch;if(!check){did.@do(dif);}
check=columns.e()<=x.e();if(!check){columnKeys=columns.C();while(columnKeys.El()){
column=(string)columnKeys.Ey();check=columns.K(column)==null;if(!check){index=(int)columns.K(column);check=index<x.e();if(!check){x.M(column,index);}}}}
// With a positive batchSize the buffer is emptied after each flush. The held-back row is put back
// with pendingValuesFrom set to 1, so it does not get the pending values twice.
check=batchSize<=0;if(!check){dgq.Clear();pendingValuesApplied=false;check=!keepLast;if(!check){dgq.Add(lastRow);pendingValuesFrom=1;}}}
public int Y(){int count=dgq.U();return count;}
/// <summary>
/// The first element with a given name under a parent gets 0 and no suffix, and later ones get 1, 2
/// and so on, appended as "[n]" to dgv when indexRepeats is set and to the fragment path while
/// capturing; &lt;a&gt;&lt;b/&gt;&lt;b/&gt;&lt;/a&gt; gives /a/b and /a/b[1]. Maps of deeper levels
/// are cleared when a level is reused, so counts restart under each new parent. The row root and
/// nested row paths always get 0.
/// </summary>
private void CountSibling(string name){dhp++;int levels=dho.gc();int i;string currentPath;int count;mXh counts;bool check=levels>=dhp;if(!check){dho.Add(new mXh());}else{check=dhp>=levels;if(!check){i=dhp;while(i<levels){
dho.Ql(i).Clear();i++;}}}
currentPath=dgu.jP(this.indexRepeats?dgv:dgw);check=!currentPath.Equals(dhe)&&!nestedRowPaths.Contains(currentPath);if(!check){dhr=0;}
else{check=!dhs||UnV.QF(dhc);if(!check){name=dhc+":"+name;}
count=0;counts=dho.Ql(dhp-1);check=!counts.ContainsKey(name);if(!check){count=(int)counts.K(name);count++;counts.M(name,count);}else{counts.M(name,count);}
dhr=count;check=dhr<1;if(!check){check=!this.indexRepeats;if(!check){dgv.fV("[").fV(dhr).fV("]");}
check=!this.capturingFragment;if(!check){fragmentPath.fV("[").fV(dhr).fV("]");}}}}
/// <summary>
/// Builds an automatic column name relative to the current row root, also inside a nested row,
/// so nested columns keep their path below the row. '/' and '[' become nameSeparator, and '.'
/// and ']' are dropped, unless keepBrackets keeps the brackets. With row "/items" and path
/// "/items/item[1]/name", this gives "item_1_name".
/// </summary>
private string BuildColumnName(string path){int rootLength;char[]chars;int length,i;char ch;string result;bool check=!dhg;if(!check){check=this.k.Length>dgw.G();if(!check){path=dgu.U(dgw,dhe.Length+1);}}
else{check=!this.V;if(!check){rootLength=dhe.Length;check=rootLength!=1||!dhe.Equals("/");if(!check){path=dgu.U(this.indexRepeats?dgv:dgw,rootLength);}
else{check=rootLength>=(this.indexRepeats?dgv.G():dgw.G());if(!check){path=dgu.U(this.indexRepeats?dgv:dgw,rootLength+1);}}}}
// Each input character yields at most one output character, so a buffer of the path's length is
// enough. With the "/" root row only the leading '/' is cut, so names carry the full element path.
chars=new char[path.Length];length=0;i=0;while(i<path.Length){
ch=path[i];check=ch!='/'&&(ch!='['||keepBrackets);if(!check){chars[length]=nameSeparator;length++;}
else{check=ch=='.'||ch==']'&&!keepBrackets;if(!check){chars[length]=ch;length++;}}
i++;}
result=new string(chars,0,length);return result;}
/// <summary>
/// Once a callback has failed, every later event is ignored until the error is thrown.
/// </summary>
public void dT(string text){bool check=die==null;if(!check){return;}
try
{dgt.fV(text);}
catch(System.Exception ex){die=ex;}}
/// <summary>
/// Any exception here is kept in die rather than thrown, and every later callback then returns at
/// once.
/// </summary>
public void yA(string namespaceUri,string localName,string qualifiedName,bool isNull){int prefixEnd,nameStart;string parentPath,wildcardPath,currentPath;int i;string column,indexedAttribute,plainAttribute,aggregateAttribute,fragmentAttribute,filter;bool check=die==null;if(!check){return;}
// A null-flagged element makes yN store null, or "[null]" in aggregates.
s=isNull;check=!(depth==dgy.Length-1);if(!check){GrowStacks();}
check=!dhs;if(!check){prefixEnd=qualifiedName.IndexOf(':');check=prefixEnd<=0;if(!check){dhc=mXS.D(qualifiedName,0,prefixEnd);}else{dhc="";}}
nameStart=localName.IndexOf(':');check=nameStart<=0;if(!check){localName=mXS.M(localName,nameStart+1);}
// Leaf-only mode records each path that has a child element, so yN gives no automatic column to
// that element.
try{check=!leafColumnsOnly||!autoColumns;if(!check){parentPath=dgu.jP(this.indexRepeats?dgv:dgw);check=parentPaths.Contains(parentPath);if(!check){parentPaths.M(parentPath,"");}}
wildcardPath="";check=!hasWildcardRows;if(!check){wildcardPath=dgu.jP(this.indexRepeats?dgv:dgw)+"/*";}
// Lengths are saved before appending, so yN can restore each path.
depth++;dhq=dic.U();dgz[depth]=dgw.G();dgw.fV("/").fV(localName);check=!this.indexRepeats;if(!check){dgy[depth]=dgv.G();dgv.fV("/").fV(localName);}
check=!hasWildcardRows;if(!check){dha[depth]=dgx.G();dgx.fV("/").fV(localName);}
check=!this.capturingFragment;if(!check){dhn.Add(fragmentPath.G());fragmentPath.fV("/").fV(dhs&&!UnV.QF(dhc)?dhc+":":"").fV(localName);}
check=!hasAggregateMappings;if(!check){currentAggregatePath=dgu.jP(this.indexRepeats?dgv:dgw);}
check=!this.indexRepeats&&!this.capturingFragment;if(!check){CountSibling(localName);}
// Entering a wildcard row: dhf keeps the wildcard path, dgx restarts from it with its stack copied
// from the indexed stack, and the row root becomes this element's plain path.
currentPath=dgu.jP(dgw);check=this.V;if(!check){check=!hasWildcardRows||!this.wildcardRowPaths.Contains(wildcardPath);if(!check){dhf=wildcardPath;dgx.R(0);dha=new int[dgy.Length];i=0;while(i<=depth){
dha[i]=dgy[i];i++;}
// A listed row path matches by plain or indexed path. dgv is then reset to the plain path, so
// paths inside the row carry no index of the row element.
dgx.fV(wildcardPath);dhe=currentPath;dhr=0;this.V=true;rowElementName=localName;}else{check=!rowPaths.Contains(currentPath)&&(!this.indexRepeats||!rowPaths.Contains(dgu.jP(dgv)));if(!check){this.V=true;rowElementName=localName;dhe=currentPath;dgv.R(0);dgv.fV(currentPath);dhr=0;}}}
// A nested row opens whether or not V is set; S sends values to w until its end tag.
check=!hasNestedRows||!nestedRowPaths.Contains(currentPath);if(!check){dhg=true;this.k=currentPath;dhr=0;}
// Capture starts only inside a row, at an element whose plain or wildcard path is a fragment key.
// It resets the fragment path stack and clears or creates the XML or JSON builder.
check=!hasFragmentMappings||this.capturingFragment||!this.V;if(!check){check=!fragmentMappings.ContainsKey(currentPath)&&!fragmentMappings.ContainsKey(dgu.jP(dgx));if(!check){this.capturingFragment=true;fragmentPath.R(0);dhn.Clear();dhn.Add(fragmentPath.G());fragmentPath.fV("/").fV(dhs&&!UnV.QF(dhc)?dhc+":":"").fV(localName);check=this.indexRepeats;if(!check){CountSibling(localName);}else{check=dhr<1;if(!check){fragmentPath.fV("[").fV(dhr).fV("]");}}check=!(fragmentFormat==FragmentXml);if(!check){check=!(xmlFragment==null);if(!check){xmlFragment=new UDz();}
else{xmlFragment.Y();}
xmlFragment.h(false);}else{check=!(fragmentFormat==FragmentJson);if(!check){check=!(jsonFragment==null);if(!check){jsonFragment=new UDB();}else{jsonFragment.U();}
jsonFragment.F(true);}}}}
i=0;while(i<dhq){
// For each attribute the first match wins: a column mapping on the indexed "path@name" (queued in
// X outside rows), a column mapping on the element path inside a nested row, an aggregate mapping,
// and finally an automatic name from BuildColumnName. Aggregated values are appended to dhj, dhi
// or dhh by scope rather than stored through S.
column=null;indexedAttribute=(this.indexRepeats?dgu.jP(dgv):currentPath)+"@"+dic.S(i);plainAttribute=currentPath+"@"+dic.S(i);aggregateAttribute=hasAggregateMappings?currentAggregatePath+"@"+dic.S(i):"";check=!hasColumnMappings||!columnMappings.ContainsKey(indexedAttribute);if(!check){check=this.V;if(!check){column=(string)columnMappings.K(indexedAttribute);check=X.ContainsKey(column);if(!check){X.K(column,new mXX<string>());}
X.F(column).Add(dic.h(i));column=null;}else{column=indexedAttribute;}}
else{check=!hasColumnMappings||!dhg||!columnMappings.ContainsKey(currentPath);if(!check){column=plainAttribute;}
else{check=!hasAggregateMappings||!aggregateMappings.ContainsKey(aggregateAttribute)&&(!aggregateMappings.ContainsKey(plainAttribute)||zeroIndexedKeys.ContainsKey(plainAttribute));if(!check){column=aggregateAttribute;check=!UnV.QF((string)aggregateMappings.K(aggregateAttribute));if(!check){column=plainAttribute;}
// When UnV.QF returns true for the mapped value of the aggregate-path key, the plain "path@name"
// key is used instead.
check=!dhg;if(!check){check=!dhj.ContainsKey(column);if(!check){dhj.F(column).fV(this.separator).fV(dic.h(i));}else{dhj.K(column,new mXR(dic.h(i)));}}else{check=!this.V;if(!check){check=!dhi.ContainsKey(column);if(!check){dhi.F(column).fV(this.separator).fV(dic.h(i));}else{dhi.K(column,new mXR(dic.h(i)));}}else{check=!dhh.ContainsKey(column);if(!check){dhh.F(column).fV(this.separator).fV(dic.h(i));}else{dhh.K(column,new mXR(dic.h(i)));}}}column=null;}else{check=!autoColumns&&!this.capturingFragment||!this.V;if(!check){column=BuildColumnName("/")+"@"+dic.S(i);check=!dhs||UnV.QF(dhc);if(!check){column=dhc+":"+column;}}}}}
// While capturing, attributes go only into the XML fragment format.
check=column==null;if(!check){check=!this.capturingFragment;if(!check){check=!(fragmentFormat==FragmentXml);if(!check){fragmentAttribute=fragmentPath.ToString()+"@";check=!dhs||UnV.QF(dic.e(i));if(!check){fragmentAttribute=fragmentAttribute+dic.e(i)+":"+dic.S(i);}else{fragmentAttribute+=dic.S(i);}this.AppendFragment(fragmentAttribute,dic.h(i));}}else{this.S(column,dic.h(i));}}
// For mapping keys such as "path[@type=x]", the matching filter is remembered so that yN can look
// up the element's text under the path plus that filter.
check=!hasAttributeFilters;if(!check){filter="[@"+dic.S(i)+"="+dic.h(i)+"]";indexedAttribute=(this.indexRepeats?dgu.jP(dgv):currentPath)+filter;plainAttribute=currentPath+filter;check=!(columnMappings.ContainsKey(indexedAttribute)||columnMappings.ContainsKey(plainAttribute));if(!check){attributeFilter=filter;}}
i++;}}
catch(System.Exception ex){die=ex;}dgt.R(0);}
/// <summary>
/// The element's text takes the first match of: a column mapping on the indexed path, an extra
/// mapping, an aggregate mapping, a column mapping inside a nested row, a mapping on the wildcard
/// path, an attribute-filter mapping, and finally an automatic name. The row or nested row is
/// closed if this is its end tag, and the paths and depth are then restored.
/// </summary>
public void yN(string namespaceUri,string localName,string qualifiedName,bool isNull){string currentPath,indexedPath,repeatOrder,column,suffix;mXw keys;string key;int nestedIndex;wzz merged,nested;int size,i;object existing;wzz combined;int last;bool check=die==null;if(!check){return;}
check=!this.indexRepeats&&!this.capturingFragment;if(!check){dhp--;}
check=localName.IndexOf(':')<=0;if(!check){localName=mXS.M(localName,localName.IndexOf(':')+1);}
currentPath=dgu.jP(dgw);indexedPath=this.indexRepeats?dgu.jP(dgv):currentPath;repeatOrder="";try
{column=null;check=!hasColumnMappings||!columnMappings.ContainsKey(indexedPath);if(!check){column=QueueParentValue(columnMappings,indexedPath);check=!trackRepeatOrder;if(!check){repeatOrder=(string)columnMappings.K(indexedPath);}}else{check=!hasExtraMappings||!extraMappings.ContainsKey(currentPath);if(!check){column=QueueParentValue(extraMappings,currentPath);check=!trackRepeatOrder;if(!check){repeatOrder=(string)extraMappings.K(currentPath);}}else{check=!hasAggregateMappings||!aggregateMappings.ContainsKey(currentAggregatePath)&&(!aggregateMappings.ContainsKey(currentPath)||zeroIndexedKeys.ContainsKey(currentPath));if(!check){column=currentAggregatePath;check=!UnV.QF((string)aggregateMappings.K(currentAggregatePath));if(!check){column=currentPath;}
// When the element has text, automatic names drop a trailing "_" plus UnV.Qn(dhr), so repeated
// leaf elements share one column and SetValue gathers their values into a list.
check=!dhg;if(!check){check=!dhj.ContainsKey(column);if(!check){dhj.F(column).fV(this.separator).fV(s?"[null]":dgt.ToString());}else{dhj.K(column,new mXR(s?"[null]":dgt.ToString()));}}else{check=!this.V;if(!check){check=!dhi.ContainsKey(column);if(!check){dhi.F(column).fV(this.separator).fV(s?"[null]":dgt.ToString());}else{dhi.K(column,new mXR(s?"[null]":dgt.ToString()));}}else{check=!dhh.ContainsKey(column);if(!check){dhh.F(column).fV(this.separator).fV(s?"[null]":dgt.ToString());}else{dhh.K(column,new mXR(s?"[null]":dgt.ToString()));}}}column=null;}else{check=!hasColumnMappings||!dhg||!columnMappings.ContainsKey(currentPath);if(!check){column=currentPath;check=!trackRepeatOrder;if(!check){repeatOrder=(string)columnMappings.K(currentPath);}}else{check=!hasColumnMappings||!this.V||UnV.QF(dhf)||!columnMappings.ContainsKey(dgu.jP(dgx));if(!check){column=dgu.jP(dgx);check=!trackRepeatOrder;if(!check){repeatOrder=(string)columnMappings.K(dgu.jP(dgx));}}else{check=!hasAttributeFilters||!columnMappings.ContainsKey(indexedPath+attributeFilter)&&!columnMappings.ContainsKey(currentPath+attributeFilter);if(!check){check=!columnMappings.ContainsKey(indexedPath+attributeFilter);if(!check){column=QueueParentValue(columnMappings,indexedPath+attributeFilter);check=!trackRepeatOrder;if(!check){repeatOrder=(string)columnMappings.K(indexedPath+attributeFilter);}}else{column=QueueParentValue(columnMappings,currentPath+attributeFilter);check=!trackRepeatOrder;if(!check){repeatOrder=(string)columnMappings.K(currentPath+attributeFilter);}}}else{check=!autoColumns||!this.V;if(!check){check=leafColumnsOnly&&parentPaths.ContainsKey(indexedPath);if(!check){column=BuildColumnName("/");check=dgt.G()<=0;if(!check){suffix="_"+UnV.Qn(dhr);check=dhr<=0||!column.EndsWith(suffix);if(!check){column=mXS.D(column,0,column.Length-suffix.Length);}}
check=!dhs||UnV.QF(dhc);if(!check){column=dhc+":"+column;}
check=!trackRepeatOrder;if(!check){repeatOrder=column;}}}}}}}}}
// Inside a fragment, each end tag writes the element's text at its fragment path, and the root's
// end tag also stores the finished fragment.
check=!this.capturingFragment;if(!check){this.AppendFragment(fragmentPath.ToString(),s?null:dgt.ToString());}
else{check=column==null;if(!check){this.S(column,s?null:dgt.ToString());check=!trackRepeatOrder;if(!check){this.S("xml:repeatElementOrder",repeatOrder);}}}
// Closing the row root: row-scope aggregates are written into the row first.
check=!this.V||!currentPath.Equals(dhe);if(!check){keys=dhi.p();while(keys.El()){
key=(string)keys.Ey();this.S(key,dhi.F(key).ToString());}
// Each collected nested row becomes its own output row: a copy of the parent row padded to the
// column count, with nested values filling empty slots and joining filled slots into a list. The
// parent row itself is not added.
dhi.Clear();this.V=false;check=dgr.U()<=0;if(!check){dgs.C(x.e());check=!addRepeatElementName;if(!check){this.S(repeatElementNameColumn,rowElementName);}
nestedIndex=0;while(nestedIndex<dgr.U()){
merged=new wzz();nested=(wzz)dgr.X(nestedIndex);merged.e(dgs);size=nested.U();check=size<=dgs.U();if(!check){merged.C(size);}
i=0;while(i<size){
check=!(merged.X(i)==null);if(!check){merged.U(nested.X(i),i);}
else{check=nested.X(i)==null;if(!check){existing=merged.X(i);check=!(existing is wzz);if(!check){combined=new wzz();combined.e((wzz)existing);merged.U(combined,i);existing=combined;check=!(nested.X(i) is wzz);if(!check){((wzz)existing).e((wzz)nested.X(i));}
else{((wzz)existing).Add((string)nested.X(i));}}
else{combined=new wzz();combined.Add((string)existing);check=!(nested.X(i) is wzz);if(!check){combined.e((wzz)nested.X(i));}else{combined.Add((string)nested.X(i));}merged.U(combined,i);}}}
i++;}
dgq.Add(merged);nestedIndex++;}
dgr=new wzz();}
else{check=!includeParentRows&&hasNestedRows;if(!check){check=!UnV.QF(dhf)&&(dhe+"/*").Equals(dhf);if(!check){dgs.C(x.e());check=!addRepeatElementName;if(!check){this.S(repeatElementNameColumn,rowElementName);}
dgq.Add(dgs);}}}
// Having more rows buffered than batchSize triggers a flush that holds back the newest row.
check=batchSize<=0||!(dgq.U()>batchSize);if(!check){FlushRows(true);}
// In wildcard mode the row root falls back to the wildcard's parent path.
dgs=new wzz();dig.Clear();dih=false;check=UnV.QF(dhf);if(!check){dhe=mXS.D(dhf,0,dhf.Length-2);}}
else{check=!dhg||!currentPath.Equals(this.k);if(!check){keys=dhj.p();while(keys.El()){
// Closing a nested row writes its aggregates into w, then moves w into dgr to be merged when the
// parent row closes.
key=(string)keys.Ey();this.S(key,dhj.F(key).ToString());}
dhj.Clear();dhg=false;this.k="";dgr.Add(w);w=new wzz();dig.Clear();dih=false;}}}
catch(System.Exception ex){die=ex;}check=dgu.U(dgw,dgz[depth]+1).Equals(localName);if(!check){die=new Ucw("RSBXmlBaseFireEndElement","Unbalanced element tag: "+dgu.U(dgw,dgz[depth]+1));}
// Before cutting back, the segment cut from the plain path must equal the closing name; a mismatch
// becomes the pending error.
dgw.R(dgz[depth]);check=!this.indexRepeats;if(!check){dgv.R(dgy[depth]);}
check=!hasWildcardRows;if(!check){dgx.R(dha[depth]);}
// Pops the fragment path back to its length before this element.
depth--;check=!this.capturingFragment;if(!check){last=dhn.M()-1;check=last<0;if(!check){fragmentPath.R(dhn.p(last));dhn.t(last);}}
check=!hasAggregateMappings;if(!check){currentAggregatePath=dgu.jP(this.indexRepeats?dgv:dgw);}
dhc="";s=false;dgt.R(0);}
/// <summary>
/// Appends text as dT does, but an exception here is not caught into die.
/// </summary>
public void Ty(string name,string text){bool check=die==null;if(!check){return;}
dgt.fV(text);}
/// <summary>
/// The remaining parser events are accepted and ignored.
/// </summary>
public void dP(string text){}
public void lz(int kind,string text){}
public void Tc(string name,string[]values){}
public void dI(string text){}
public void dd(string text){}
public void dj(string text){}
public void Tl(string name,string text){}
public void du(string text){}
/// <summary>
/// Outside a row, the text is queued in X under the mapped column and null is returned, so yN
/// stores nothing now. Inside a row, the path itself is the column key, and BuildColumnIndexes
/// names it later.
/// </summary>
private string QueueParentValue(mXh mappings,string path){string column,result;bool check=this.V;if(!check){column=(string)mappings.K(path);check=X.ContainsKey(column);if(!check){X.K(column,new mXX<string>());}
X.F(column).Add(s?null:dgt.ToString());result=null;}else{result=path;}
return result;}
/// <summary>
/// Routes a value to the open nested row when there is one, otherwise to the current row.
/// </summary>
protected internal virtual void S(string column,string value){bool check=!dhg;if(!check){this.SetValue(w,column,value);}
else{this.SetValue(dgs,column,value);}}
/// <summary>
/// An unseen column gets the next slot, and the row grows to reach it. An empty slot takes the
/// value, and a stored null is tracked in dig so that a later value makes [null, value]. A second
/// value for a filled slot turns it into a list, such as "a" then "b" giving ["a","b"], unless
/// ignoreRepeatedValues drops it; a list slot takes further values.
/// </summary>
private void SetValue(wzz row,string column,string value){object existingIndex=x.K(column);int index;object current;int pending;wzz values;bool check=!(existingIndex==null);if(!check){index=x.e();x.M(column,index);}else{index=(int)existingIndex;}
check=index<row.U();if(!check){row.C(index+1);}
current=row.X(index);check=!(current==null);if(!check){pending=dih?dig.IndexOf(index):-1;check=pending<0;if(!check){values=new wzz();values.Add(null);values.Add(value);row.U(values,index);dig.t(pending);check=!(dig.M()==0);if(!check){dih=false;}}else{row.U(value,index);check=!(value==null);if(!check){dig.Add(index);dih=true;}}}else{check=!(current is wzz);if(!check){((wzz)current).Add(value);}else{check=ignoreRepeatedValues;if(!check){values=new wzz();values.Add((string)current);values.Add(value);row.U(values,index);}}}}
private void AppendFragment(string path,string value){int bracket=path.IndexOf('[',1);int slash=path.IndexOf('/',1);int attributeStart=path.IndexOf('@',1);string currentPath,wildcardPath;bool check=bracket<=0||slash>=0&&!(bracket<slash);if(!check){check=attributeStart<=0||!(slash<0);if(!check){path=mXS.D(path,0,bracket)+mXS.M(path,attributeStart);}
else{path=mXS.D(path,0,bracket)+(slash>0?mXS.M(path,slash):"");}}
// An element value, not an attribute, whose plain or wildcard path is a fragment key closes the
// capture: the fragment text is stored under the mapped column name, the builder is reset and
// capturing ends.
check=!(fragmentFormat==FragmentXml);if(!check){xmlFragment.U(path,value);}
else{check=!(fragmentFormat==FragmentJson);if(!check){jsonFragment.J(path,value,UDV<UDh>.k);}}currentPath=dgu.jP(dgw);wildcardPath=dgu.jP(dgx);check=!this.V||!fragmentMappings.ContainsKey(currentPath)&&!fragmentMappings.ContainsKey(wildcardPath)||!(attributeStart<0);if(!check){check=!(fragmentFormat==FragmentXml);if(!check){check=!fragmentMappings.ContainsKey(currentPath);if(!check){this.S((string)fragmentMappings.K(currentPath),xmlFragment.ToString());}
else{this.S((string)fragmentMappings.K(wildcardPath),xmlFragment.ToString());}xmlFragment.Y();}
else{check=!(fragmentFormat==FragmentJson);if(!check){check=!fragmentMappings.ContainsKey(currentPath);if(!check){this.S((string)fragmentMappings.K(currentPath),jsonFragment.ToString());}
else{this.S((string)fragmentMappings.K(wildcardPath),jsonFragment.ToString());}jsonFragment.U();}}this.capturingFragment=false;}}
/// <summary>
/// Doubles the three offset stacks when nesting reaches their end, copying entries up to the
/// current depth.
/// </summary>
private void GrowStacks(){int size=dgy.Length*2;int[]indexedStarts=new int[size];int[]plainStarts=new int[size];int[]wildcardStarts=new int[size];int i=0;while(i<=depth){
indexedStarts[i]=dgy[i];plainStarts[i]=dgz[i];wildcardStarts[i]=dha[i];i++;}
dgy=indexedStarts;dgz=plainStarts;dha=wildcardStarts;}
/// <summary>
/// Both buffer callbacks forward to F.
/// </summary>
public void dQ(char[] buffer){F(buffer,0,buffer.Length);}
public void lT(char[] buffer,int offset,int count){F(buffer,offset,count);}
public void IE(){}
/// <summary>
/// Iz ends the input through J.
/// </summary>
public void Iz(){J();}}}
