/*
 * Builds list operations as named service calls and submits them. Each public call first runs
 * base.S() and, except for version and upload calls, checks that a list name is set. It then names
 * the call with K, adds parameters with l or m, and sends it with V, passing the path its results
 * are read from. Row edits collect in entries as Sun records, filled by index and turned into one
 * Batch document by SubmitBatch. Options are read and written by name through BI, and BZ restores
 * all of them to their defaults.
 */
using System;
namespace rxo220u
{
internal class SuM:SuA
{
	private bool returnItems,moderate,expandRecurrence,includeUnspecifiedFields,includeFieldsWithViewId,continueOnError,escapeXml,useRawTagNames,allowLocalFile,dateInUtc;
public SuM(object owner):this(owner,(object)null)
{
}
	/// <summary>
	/// Holds Sun records in the order d() adds them. The index-based accessors below address them
	/// by that position. The list is emptied by BZ, and by G when no paging position is set.
	/// </summary>
	private cup entries=new cup();
	private Sfl ownerComponent=null;
	private SuY listName=new SuY(),query=new SuY(),pagingPosition=new SuY(),scope=new SuY(),rawEntry=new SuY(),rowLimit=new SuY(),subfolder=new SuY(),queryOptions=new SuY(),localFile=new SuY(),viewId=new SuY();
	private cIZ attachmentStream=null;
/// <summary>
/// The owner is kept only when it is an Sfl; otherwise ownerComponent stays null. BZ runs last, so
/// every field starts from its default.
/// </summary>
public SuM(object owner,object context):base(context)
{
if(owner is Sfl)
{
ownerComponent=(Sfl)owner;
}
BZ();
}
public string Y()
{
string r=this.localFile.q();
return r;
}
public void U(string fileName)
{
localFile.h(fileName);
}
/// <summary>
/// Strings reset to empty. The flags reset to returnItems, includeUnspecifiedFields,
/// continueOnError and useRawTagNames on, and the rest off.
/// </summary>
public override void BZ()
{
base.BZ();
this.localFile.h("");
this.listName.h("");
this.query.h("");
this.pagingPosition.h("");
this.scope.h("");
this.rawEntry.h("");
this.rowLimit.h("");
this.subfolder.h("");
this.queryOptions.h("");
entries.Clear();
viewId.h("");
this.returnItems=true;
this.moderate=false;
this.expandRecurrence=false;
this.includeUnspecifiedFields=true;
this.includeFieldsWithViewId=false;
this.continueOnError=true;
this.escapeXml=false;
this.useRawTagNames=true;
this.allowLocalFile=false;
this.dateInUtc=false;
attachmentStream=null;
}
public void G(string itemId,string fileName){K(itemId,fileName);
}
/// <summary>
/// The attachment body is read from attachmentStream when one is set. Otherwise it comes from
/// localFile, if AllowLocalFile is on and localFile is not empty, and otherwise from fileName.
/// </summary>
public void K(string itemId,string fileName)
{
SuY resultPath=new SuY();
SuY shortName=new SuY();
SGZ content=new SGZ();
base.S();
EnsureListName();
if(attachmentStream!=null)
{
this.f(attachmentStream,content);
}
else if(this.allowLocalFile&&localFile.O()>0)
{
j(localFile.q(),content);
}
else
{
j(fileName,content);
}
shortName.h(fileName);
// The sent name is cut after the slash that d finds, so "docs/a.txt" is sent as "a.txt". A name
// with no slash is sent unchanged.
if(shortName.d('/')>=0)
{
shortName.S(shortName.d('/')+1);
}
K("AddAttachment",resultPath);
l("listName",listName.q());
l("listItemID",itemId);
l("fileName",shortName.q());
n("attachment",content.b(),content.j());
content=null;
p(dky.q(),true);
}
public void d(){
entries.Add(new Sun());
}
/// <summary>
/// O selects a field slot of the entry, and i and q then write that slot's name and value. O must
/// therefore come before i or q, after S has sized the entry.
/// </summary>
public void S(int entryIndex,int count){((Sun)(entries.R(entryIndex))).d(count);
}
public void O(int entryIndex,int fieldIndex){((Sun)(entries.R(entryIndex))).q(fieldIndex);
}
public void i(int entryIndex,string name){((Sun)(entries.R(entryIndex))).h(name);
}
public void q(int entryIndex,string value){((Sun)(entries.R(entryIndex))).l(value);
}
public int V(int entryIndex)
{
int r=((Sun)(entries.R(entryIndex))).h();
return r;
}
public string O(int entryIndex)
{
string r=((Sun)(entries.R(entryIndex))).Y();
return r;
}
public string p(int entryIndex)
{
string r=((Sun)(entries.R(entryIndex))).V();
return r;
}
public int h()
{
int r=entries.O();
return r;
}
public void j(){V();
}
public void V()
{
base.S();
EnsureListName();
SubmitBatch("New");
}
public void j(string itemId,string url){U(itemId,url);
}
/// <summary>
/// Unlike the other calls, the request is sent through mm, so no result path is given.
/// </summary>
public void U(string itemId,string url)
{
SuY resultPath=new SuY();
base.S();
EnsureListName();
K("DeleteAttachment",resultPath);
l("listName",listName.q());
l("listItemID",itemId);
l("url",url);
mm(dky.q());
}
public void l(){
base.S();
EnsureListName();
SubmitBatch("Delete");
}
public void m(string itemId)
{
SuY resultPath=new SuY();
base.S();
EnsureListName();
K("GetAttachmentCollection",resultPath);
l("listName",listName.q());
l("listItemID",itemId);
V(dky.q(),resultPath.q()+"/Attachments/*/");
}
/// <summary>
/// No list name check is made here; the list is named by listId.
/// </summary>
public void Y(string listId,string itemId,string fieldName)
{
SuY resultPath=new SuY();
base.S();
K("GetVersionCollection",resultPath);
l("strlistID",listId);
l("strlistItemID",itemId);
l("strFieldName",fieldName);
V(dky.q(),resultPath.q()+"/Versions/Version/*/");
}
/// <summary>
/// Entries are cleared only when no paging position is set, so a paged call adds to rows already
/// read.
/// </summary>
public void G()
{
SuY resultPath=new SuY(),viewFields=new SuY();
base.S();
EnsureListName();
K("GetListItems",resultPath);
l("listName",listName.q());
l("viewName",viewId.q());
m("query",query.q());
if(pagingPosition.O()==0){
entries.Clear();}
E(viewFields,useRawTagNames);
// View fields are left empty when a ViewId is set, unless IncludeFieldsWithViewId is on. For
// example, with ViewId "X" and that flag off, "" is sent.
m("viewFields",includeFieldsWithViewId?viewFields.q():viewId.O()>0?"":viewFields.q());
l("rowLimit",rowLimit.q());
SuY options;
options=new SuY();
options.h("<QueryOptions>");
// A non-empty QueryOptions setting is used verbatim. In that case the folder, recurrence, paging,
// scope and DateInUtc parts are all left out.
if(queryOptions.O()>0){
options.C(queryOptions.q());}
else
{
if(subfolder.O()>0)
{
options.C("<Folder>");
options.C(subfolder.q());
options.C("</Folder>");
}
if(expandRecurrence)
{
options.C("<ExpandRecurrence>TRUE</ExpandRecurrence>");
}
if(pagingPosition.O()>0)
{
options.C("<Paging ListItemCollectionPositionNext=\"");
options.qO(pagingPosition.q());
options.C("\" />");
pagingPosition.l();
}
if(scope.O()>0)
{
options.C("<ViewAttributes Scope=\"");
options.C(scope.q());
options.C("\" />");
}
options.C("<DateInUtc>");
options.C(dateInUtc?"TRUE":"FALSE");
options.C("</DateInUtc>");
}
options.C("</QueryOptions>");
m("queryOptions",options.q());
l("webID","");
V(dky.q(),resultPath.q()+"/listitems/rs:data/*/");
}
public void S(){
base.S();
EnsureListName();
SubmitBatch("Update");
}
/// <summary>
/// Needs either a local file name or a TB() source, plus a non-empty remote name, else it throws
/// code 908. When TB() is set, it takes priority over the local file.
/// </summary>
public void E(string remoteFile)
{
if(localFile.O()==0&&TB()==null)
{
throw new SGu(908,"The local filename you provided is invalid.");
}
if(remoteFile.Length==0)
{
throw new SGu(908,"The remote filename you provided is invalid.");
}
f();
mm(1);
base.d(i());
base.U(base.Y());
U();
C();
if(TB()!=null)
{
mk(TB());
}
else
{
mw(Y());
}
base.A(remoteFile);
base.p(1);
}
/// <summary>
/// Throws code 903 when the list name is empty. Every list call except Y and E runs this first.
/// </summary>
private void EnsureListName()
{
if(listName.O()==0)
{
throw new SGu(903,"No ListName has been specified.");
}
}
/// <summary>
/// Command is the Method verb for every entry unless Moderate is on, in which case "Moderate"
/// replaces it.
/// </summary>
private void SubmitBatch(string command)
{
SuY batch=new SuY(),fieldName=new SuY(),tagName=new SuY(),resultPath=new SuY();
int entryIndex;
Sun entry;
int fieldIndex;
// With ContinueOnError on, the batch carries OnError="Continue"; otherwise it carries "Return".
if(continueOnError)
{
batch.h("<Batch OnError=\"Continue\"");
}
else
{
batch.h("<Batch OnError=\"Return\"");
}
if(subfolder.O()>0)
{
batch.C(" RootFolder=\"");
batch.C(subfolder.q());
batch.C("\"");
}
if(dateInUtc)
{
batch.C(" DateInUtc=\"True\"");
}
batch.C(">");
// Each entry becomes one Method whose ID begins with the entry's index.
for(entryIndex=0;entryIndex<entries.O();entryIndex++)
{
batch.C("<Method ID=\"");
batch.w(entryIndex);
batch.C("");
if(moderate)
{
batch.C("Moderate");
}
else
{
batch.C(command);
}
batch.C("\">");
entry=(Sun)entries.C(entryIndex);
for(fieldIndex=0;fieldIndex<entry.h();fieldIndex++)
{
entry.q(fieldIndex);
// When S returns 0 for the field's raw entry, a Field element is built from the name mapped
// through O and the value. The value passes through qO when EscapeXML is on. Otherwise the raw
// entry text is inserted unchanged.
if(S(entry.A())==0)
{
fieldName.h(entry.Y());
O(fieldName,tagName);
batch.C("<Field Name=\"");
batch.C(tagName.q());
batch.C("\">");
if(escapeXml)
{
batch.qO(entry.V());
}
else
{
batch.C(entry.V());
}
batch.C("</Field>");
}
else
{
batch.C(entry.A());
}
}
batch.C("</Method>");
}
batch.C("</Batch>");
K("UpdateListItems",resultPath);
l("listName",listName.q());
m("updates",batch.q());
// Two result paths are passed, joined by ';'.
V(dky.q(),resultPath.q()+"/Results/*/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/");
}
public void i(string name){
listName.h(name);}
public void w(string position){
pagingPosition.h(position);}
public void A(string value){
query.h(value);}
public string d(string setting)
{
string r=BI(new SGO(setting));
return r;
}
/// <summary>
/// For each known name, a read, when setting.w() is true, returns the current value, with flags
/// given as "True" or "False". Otherwise the new value is stored and "" is returned. Unknown names
/// go to the base class.
/// </summary>
protected internal override string BI(SGO setting)
{
if(setting.n("RowLimit"))
{
if(setting.w())
{
return rowLimit.q();
}
rowLimit.h(setting.G());
}
else if(setting.n("RawEntry"))
{
if(setting.w())
{
return rawEntry.q();
}
rawEntry.h(setting.G());
}
else if(setting.n("Subfolder"))
{
if(setting.w())
{
return subfolder.q();
}
subfolder.h(setting.G());
}
else if(setting.n("ExpandRecurrence"))
{
if(setting.w())
{
return string.Concat(expandRecurrence);
}
expandRecurrence=setting.h();
}
else if(setting.n("IncludeUnspecifiedFields"))
{
if(setting.w())
{
return string.Concat(includeUnspecifiedFields);
}
includeUnspecifiedFields=setting.h();
}
else if(setting.n("Scope"))
{
if(setting.w())
{
return scope.q();
}
scope.h(setting.G());
}
else if(setting.n("QueryOptions"))
{
if(setting.w())
{
return queryOptions.q();
}
queryOptions.h(setting.G());
}
else if(setting.n("ViewId"))
{
if(setting.w())
{
return viewId.q();
}
viewId.h(setting.G());
}
else if(setting.n("ReturnItems"))
{
if(setting.w())
{
return string.Concat(returnItems);
}
returnItems=setting.h();
}
else if(setting.n("Moderate"))
{
if(setting.w())
{
return string.Concat(moderate);
}
moderate=setting.h();
}
else if(setting.n("IncludeFieldsWithViewId"))
{
if(setting.w())
{
return string.Concat(includeFieldsWithViewId);
}
includeFieldsWithViewId=setting.h();
}
else if(setting.n("ContinueOnError"))
{
if(setting.w())
{
return string.Concat(continueOnError);
}
continueOnError=setting.h();
}
else if(setting.n("EscapeXML"))
{
if(setting.w())
{
return string.Concat(escapeXml);
}
escapeXml=setting.h();
}
else if(setting.n("UseRawTagNames"))
{
if(setting.w())
{
return string.Concat(useRawTagNames);
}
useRawTagNames=setting.h();
}
else if(setting.n("AllowLocalFile"))
{
if(setting.w())
{
return string.Concat(allowLocalFile);
}
allowLocalFile=setting.h();
}
else if(setting.n("DateInUtc"))
{
if(setting.w())
{
return string.Concat(dateInUtc);
}
dateInUtc=setting.h();
}
else{
return base.BI(setting);
}
return "";
}
}
}
