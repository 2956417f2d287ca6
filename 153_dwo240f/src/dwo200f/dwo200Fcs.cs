/*
 * Two operation classes prepare attribute sets for JSON queries and hand them to inherited helpers
 * or `l.Call`. `doE` answers statements in one of two ways, chosen by the
 * BackwardsCompatibilityMode attribute. Each way first tries to resume an iterator saved in the
 * context's statestore under a per-query key. Otherwise it rewrites repeat-element, paging and
 * path attributes, then hands off to `x`, `p` or `W`. `doE.FireItem` is the callback for each
 * result row: it pushes the row and, for write statements, pushes one `@affectedrows` item. `doN`
 * resolves JSON paths and metadata URIs for describing columns, and its `FireItem` adds catalog
 * and schema names to every pushed item.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Web;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.CodeDom.Compiler;
using System.CodeDom;

using MelmeTro;

namespace dwo200f
{
/// <summary>
/// Runs a statement, or a call with no statement when `cvm` is null, and acts as its own callback
/// so that each result row comes back through `FireItem`.
/// </summary>
internal class doE : doS, MelmeTro.RSBOperation, MelmeTro.RSBCallback
{
/// <summary>
/// Built from the `ok.r` column info for the statement's table and passed on to `x` or `W`.
/// </summary>
private Sv columnSet;
/// <summary>
/// False only while a write statement (Update, Upsert, Delete or Insert) has not yet produced a
/// row; `FireItem` sets it back to true after the first row.
/// </summary>
private bool affectedRowsHandled = true;
/// <summary>
/// Holds only the feed items whose `info:type` attribute equals "output", in feed order.
/// </summary>
internal MelmeTro.RSBItem[] outputColumns;

public string Info()
{
string info = "";
return info;
}

/// <summary>
/// `p(context)` must come first, since both paths read attributes and the statement right after it.
/// </summary>
public void Exec(MelmeTro.RSBContext context)
{
p(context);

if (Hv.ol(cvk.GetAttr("BackwardsCompatibilityMode"), false))
{
GetLegacy(context);
}
else
{
GetRows(context);
}

}

public void GetLegacy(MelmeTro.RSBContext context)
{
string statekey;
pjo stateStore;
pdW state;
bool all;

// The "JSON-" key is stored as `iteratorid` and is also the statestore key for a saved iterator
// from an earlier call.
statekey = "JSON-" + ok.on(context, cvk);
cvk.SetAttr("iteratorid", statekey);

// True only when a statement exists, is neither Select nor Execute, and `cvm.A()` is false. It is
// passed with the enablepaging attribute to `Hv.ol`.
all = (cvm != null && cvm.q() != pko.Select && cvm.q() != pko.Execute && !cvm.A());
cvp = Hv.ol(cvk.GetAttr("enablepaging"), all);
stateStore = ((pjo)context.GetObject("statestore"));
state = ((pdW)stateStore.ne(statekey));
// With a saved iterator and paging off, the attribute rebuild is skipped and `E` runs on the
// stored `cvo`, but only while it still has items. The value 1000 is passed together with the
// pagesize attribute.
if (state != null && state.U != null && !cvp)
{
cvo = state.U;
if (cvo.HasNext())
{
E(cvk, Hv.oH(cvk.GetAttr("pagesize"), 1000));
}

}
else
{

cvk.SetAttr("usevectoritems", "TRUE");
cvk.SetAttr("getallrepeatelementtags", Hv.om(cvk.GetAttr("getallrepeatelementtags"), "FALSE"));
// `pushrowsnext` is always the opposite of the paging flag.
if (cvp)
{
cvk.SetAttr("pushrowsnext", "FALSE");
}
else
{
cvk.SetAttr("pushrowsnext", "TRUE");
}
if (Hv.ol(cvk.GetAttr("indexxpathnodes"), true))
{
cvk.SetAttr("indexparentnodes", "TRUE");
}
else
{
cvk.SetAttr("indexparentnodes", "FALSE");
}
// Splits any repeatelement value that holds ';' after its first character. For example, "$.a;$.b"
// and "$.c" become entries 0 to 2: $.a, $.b, $.c. A value that starts with ';' is kept whole.
if (cvk.GetAttrCount("repeatelement") > 0)
{

pjk<string> paths;
int rearr;
bool repeatElementsRearranged;
int i;
int i2;
string item;

paths = new pjk<string>();
rearr = cvk.GetAttrCount("repeatelement");
repeatElementsRearranged = false;
i = 0; while (i < rearr) {

if (Hv.om(cvk.GetAttr("repeatelement", i), "").IndexOf(';') > 0)
{

string[] iterArr;
iterArr = Hv.FV(cvk.GetAttr("repeatelement", i), true, ";");
i2 = 0; while (i2 < iterArr.Length) {
item = iterArr[i2];
paths.Add(item);
i2+=1;}

repeatElementsRearranged = true;
}
else
{

paths.Add(cvk.GetAttr("repeatelement", i));
}
i+=1;}

// Attributes are rewritten only when at least one value was split, so an unsplit list keeps its
// original entries.
if (repeatElementsRearranged)
{

cvk.ClearAttrs("repeatelement");
i = 0; while (i < paths.dP()) {
cvk.SetAttr("repeatelement", paths.XM(i), i);
i+=1;}

}
paths.Clear();
}
else
{

// With no repeatelement set, each ';'-separated jsonpath entry becomes a repeatelement at index 0,
// 1, 2 and so on.
if (!Hv.xz(cvk.GetAttr("jsonpath")))
{

int x;
string[] iterArr;
int i2;
string item;
x = 0;
iterArr = Hv.FV(cvk.GetAttr("jsonpath"), true, ";");
i2 = 0; while (i2 < iterArr.Length) {
item = iterArr[i2];
cvk.SetAttr("repeatelement", item, x);
x+=1;
i2+=1;}
}
}

// With no statement, the call goes to a new `dGj` and the method stops here.
if ((cvm == null))
{

l.Call(new dGj(), cvk, this);

return;

}

if (cvm.A())
{
string lFile;

lFile = null;
// The feed name is `cvm.hF().dH().Y()` when that chain exists, otherwise `cvm.Y()`, with ".rsb"
// appended.
if (cvm.hF() != null && cvm.hF().dH() != null)
{
lFile = cvm.hF().dH().Y();
}
else
{
lFile = cvm.Y();
}
lFile += ".rsb";
if (!Hv.xz(lFile))
{


MelmeTro.RSBItem[] columns;
int i2;
cvk.SetAttr("@info", "");
columns = l.GetFeed(lFile, cvk, (MelmeTro.RSBItem)null);
List<MelmeTro.RSBItem> actualColumns;
actualColumns = new List<MelmeTro.RSBItem>();
// Items with no `info:type` attribute, or any value other than "output", are dropped.
foreach(MelmeTro.RSBItem item in columns) 
{
if ((item.GetAttr("info:type") != null) && (item.GetAttr("info:type").Equals("output")))
{
actualColumns.Add(item);
}
}

this.outputColumns = new MelmeTro.RSBItem[actualColumns.Count];
i2 = 0;
while(i2 < actualColumns.Count) {
this.outputColumns[i2] = (MelmeTro.RSBItem)actualColumns[i2];

i2 = i2 + 1;
}
}
else
{
throw new RSBException("JSONProviderError", "Failed to get columns for table.");

}

this.x(l, this.outputColumns, cvk, this);

}
else
{

pHZ statement;
pri table;
string tableName;
pyW[] columnInfo;
bool isWrite;

statement = cvm.N();
table = statement.dH();

tableName = table.Y();
// When `dxj.D` rejects the current uri, the value from `dxj.h` for the table replaces it, but only
// if that value is non-empty.
if (!dxj.D(cvk.GetAttr("uri")))
{

string baseuri;

baseuri = dxj.h(l, tableName);
if (!Hv.xz(baseuri))
{
cvk.SetAttr("uri", baseuri);
}
}

columnInfo = ok.r((ro)cvl, table.p(), table.q(), table.Y());

columnSet = new Sv(columnInfo);
cvk.SetAttr("query:table", table.Y());

isWrite = (cvm.q() == pko.Update || cvm.q() == pko.Upsert || cvm.q() == pko.Delete || cvm.q() == pko.Insert);
affectedRowsHandled = !isWrite;

this.x(l, columnSet, cvk, this);
// A write that produced no rows still pushes one item with `@affectedrows` set to "1".
if (!affectedRowsHandled)
{
l.SetOutput("@affectedrows", "1");
l.PushItem();
}
}

}

}

public void GetRows(MelmeTro.RSBContext context)
{
string statekey;
pjo stateStore;
pdW state;
bool all;

statekey = "JSON-" + ok.on(context, cvk);
cvk.SetAttr("iteratorid", statekey);

all = (cvm != null && cvm.q() != pko.Select && cvm.q() != pko.Execute && !cvm.A());
cvp = Hv.ol(cvk.GetAttr("enablepaging"), all);
stateStore = ((pjo)context.GetObject("statestore"));
state = ((pdW)stateStore.ne(statekey));
// This matches the legacy path, except that an exhausted saved iterator makes the stored "getop"
// object's `C` go to `v`.
if (state != null && state.U != null && !cvp)
{
cvo = state.U;
if (cvo.HasNext())
{
E(cvk, Hv.oH(cvk.GetAttr("pagesize"), 1000));

}
else
{
dot op;

op = ((dot)stateStore.ne("getop"));
if (op != null && op.C != null)
{
this.v(op.C);
}
}
}
else
{

if (cvp)
{

cvk.SetAttr("pushrowsnext", "FALSE");
}
else
{

cvk.SetAttr("pushrowsnext", "TRUE");

bool isOpQuery;

// The `dxj.x` check runs only when paging is off. A true result makes errors get pushed into the
// result set.
isOpQuery = dxj.x(l, cvk, cvj, h);
if (isOpQuery)
{
cvk.SetAttr("pusherrorsinresultset", "TRUE");
}
}

if ((cvm == null))
{

l.Call(new dGo(), cvk, this);
}
else
{

if (cvm.A())
{

// Unlike the legacy path, jsonpath becomes repeatelement only here, and only when no repeatelement
// already exists.
if (cvk.GetAttrCount("repeatelement") == 0 && !Hv.xz(cvk.GetAttr("jsonpath")))
{

int x;
string[] jsonPaths;
int i2;
string item;
x = 0;
jsonPaths = Hv.FV(cvk.GetAttr("jsonpath"), true, ";");
i2 = 0; while (i2 < jsonPaths.Length) {
item = jsonPaths[i2];
cvk.SetAttr("repeatelement", item, x);
x+=1;
i2+=1;}
}

string lFile;

if (cvm.hF() != null && cvm.hF().dH() != null)
{
lFile = cvm.hF().dH().Y();
}
else
{
lFile = cvm.Y();
}
lFile += ".rsb";
if (!Hv.xz(lFile))
{


MelmeTro.RSBItem[] columns;
int i2;
cvk.SetAttr("@info", "");
columns = l.GetFeed(lFile, cvk, (MelmeTro.RSBItem)null);
List<MelmeTro.RSBItem> actualColumns;
actualColumns = new List<MelmeTro.RSBItem>();
foreach(MelmeTro.RSBItem item in columns) 
{
if ((item.GetAttr("info:type") != null) && (item.GetAttr("info:type").Equals("output")))
{
actualColumns.Add(item);
}
}

this.outputColumns = new MelmeTro.RSBItem[actualColumns.Count];
i2 = 0;
while(i2 < actualColumns.Count) {
this.outputColumns[i2] = (MelmeTro.RSBItem)actualColumns[i2];

i2 = i2 + 1;
}
}
else
{
throw new RSBException("JSONProviderError", "Failed to get columns for table.");

}

this.p(l, this.outputColumns, cvk, this);

}
else
{

pHZ statement;
pri table;

statement = cvm.N();
table = statement.dH();

cvk.SetAttr("query:table", table.Y());


pSi txtMapper;
txtMapper = null;
// A failed mapper lookup is fatal only for the JSONROWS format; otherwise `txtMapper` stays null
// and later lookups run inside catch blocks.
try
{
txtMapper = ok.T(context, table.Y(), true);
}
catch (Exception ex)
{
if (Hv.om(cvk.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS"))
{
throw new Hk(ex);
}
else
{
txtMapper = null;
}
}

string dataModel;
bool isNotDocument;
// A non-empty datamodel attribute wins over the connection's DataModel. Only "RELATIONAL", in any
// case, counts as not a document.
if (!Hv.xz(cvk.GetAttr("datamodel")))
{
dataModel = Hv.om(cvk.GetAttr("datamodel"), "DOCUMENT");
isNotDocument = dataModel.ToUpper().Equals("RELATIONAL");
}
else
{
dataModel = Hv.om(cvl.QC("DataModel"), "DOCUMENT");
isNotDocument = dataModel.ToUpper().Equals("RELATIONAL");
}

if (Hv.om(cvk.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS"))
{

// Copies the four JSONROWS paths from the mapper. When columnspath comes back empty, they are
// parsed from jsonpath prefixes instead.
cvk.SetAttr("columnspath", txtMapper.de("columnspath"));
cvk.SetAttr("columnnamepath", txtMapper.de("columnnamepath"));
cvk.SetAttr("rowspath", txtMapper.de("rowspath"));
cvk.SetAttr("rowvaluepath", txtMapper.de("rowvaluepath"));
if (Hv.xz(cvk.GetAttr("columnspath")))
{

string[] jsonPaths;
jsonPaths = Hv.FV(cvk.GetAttr("jsonpath"), true, ";");
if (jsonPaths != null)
{
// For example, "column:$.cols;row:$.rows" sets columnspath "$.cols" and rowspath "$.rows".
// Unprefixed entries set rowspath, and later entries overwrite earlier ones.
foreach(String jsonPath in jsonPaths) 
{
if (jsonPath.StartsWith("column:"))
{
cvk.SetAttr("columnspath", jsonPath.Substring(7));
}
else if (jsonPath.StartsWith("columnname:"))
{
cvk.SetAttr("columnnamepath", jsonPath.Substring(11));
}
else if (jsonPath.StartsWith("row:"))
{
cvk.SetAttr("rowspath", jsonPath.Substring(4));
}
else if (jsonPath.StartsWith("rowvalue:"))
{
cvk.SetAttr("rowvaluepath", jsonPath.Substring(9));
}
else
{
cvk.SetAttr("rowspath", jsonPath);
}
}

}

}
}
else
{

if (isNotDocument)
{

string jsonParents;
string jsonPath;
string curPath;
string parentTables;
string tablename;
int i;
int j;
string parentTableName;
string parentTablePath;
jsonParents = "";
jsonPath = "";
curPath = "";
parentTables = "";
tablename = "";
// For a table "T.P.C": jsonParents is "C", tablename is "T", jsonPath is "P.C" and parentTables is
// "P". For "T.C", parentTables stays "".
i = table.Y().LastIndexOf('.');
if (i > 0)
{
jsonParents = table.Y().Substring(i + 1);
j = table.Y().IndexOf('.');
tablename = table.Y().Substring(0, j);
jsonPath = table.Y().Substring(j + 1);
if (j < i)
{
parentTables = table.Y().Substring(j + 1, i - j - 1);
}
}

parentTableName = null;
parentTablePath = null;

try
{
if (!Hv.xz(jsonParents))
{
txtMapper = ok.T(context, jsonParents, false);
}

// Inside the try block, so a null mapper or a failed lookup leaves `curPath`, `parentTableName`
// and `parentTablePath` null.
curPath = txtMapper.de("jsonpath");
parentTableName = txtMapper.de("parenttablename");
parentTablePath = txtMapper.de("parenttablepath");

// When the mapper's jsonpath ends with the last segment, tablename and jsonPath are cleared, and
// the parent settings from the mapper are used instead.
if (curPath != null && !Hv.xz(jsonParents) && curPath.EndsWith(jsonParents))
{
tablename = "";
jsonPath = "";
}


}
catch (Exception ex)
{

}

// Fallback order for the path: the base table's mapper, then the jsonpath attribute, then an
// error.
if (!Hv.xz(tablename) && Hv.xz(curPath))
{

try
{
txtMapper = ok.T(context, tablename, false);

curPath = txtMapper.de("jsonpath");
}
catch (Exception ex)
{

}

if (Hv.xz(curPath))
{

curPath = cvk.GetAttr("jsonpath");
}

if (Hv.xz(curPath))
{
throw new RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
}

string pTablePath;
pTablePath = doS.A(cvk, curPath, tablename, jsonPath, dataModel);
// For "T.P.C", the path returned by `doS.A` gets ".P" appended before it is stored as
// parenttablepath.
cvk.SetAttr("parenttablepath", (Hv.xz(parentTables) ? pTablePath : (pTablePath + "." + parentTables)));
}
else
{
if (Hv.xz(curPath))
{
curPath = cvk.GetAttr("jsonpath");
}
if (!Hv.xz(parentTableName))
{
cvk.SetAttr("parenttablename", parentTableName);
}
if (!Hv.xz(parentTablePath))
{
cvk.SetAttr("parenttablepath", parentTablePath);
}

doS.A(cvk, curPath, tablename, jsonPath, dataModel);
}
}
else
{
string tablename;
string jsonPath;
tablename = "";
jsonPath = "";
int i;
// The document model splits only at the first dot: "T.a.b" gives tablename "T" and jsonPath "a.b".
i = table.Y().IndexOf('.');
if (i > 0)
{
tablename = table.Y().Substring(0, i);
jsonPath = table.Y().Substring(i + 1);
}

bool hasChanged;
hasChanged = false;
string curPath;
curPath = null;
try
{
if (!Hv.xz(tablename))
{
txtMapper = ok.T(context, tablename, false);
}

curPath = txtMapper.de("jsonpath");
// Set only when the mapper lookup and read finish without an exception.
hasChanged = true;
}
catch (Exception ex)
{

}

if (Hv.xz(curPath))
{

curPath = cvk.GetAttr("jsonpath");
}

if (!Hv.xz(tablename))
{

// Without a mapper path and without a jsonpath attribute, the error names the vertical table. With
// a mapper that gave an empty path, the flattening error is raised instead.
if (!hasChanged && Hv.xz(curPath))
{
throw new RSBException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
}

if (Hv.xz(curPath))
{
throw new RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
}
}

doS.A(cvk, curPath, tablename, jsonPath, dataModel);
}
}

qoN<string> parentTableList;
parentTableList = new qoN<string>();
// For Select, each selected item whose `A()` contains a dot after its first character is passed to
// `W` as a parent table. The enumerator is disposed even when the loop throws.
if (cvm.q() == pko.Select)
{

prm select;

select = ((prm)cvm.i());
pUc<pUo> e;
pUk<pUo> items;
e = select.dS();
items = e.Y();

try
{
while (items.MoveNext())
{
pUo selected;
selected = items.Current;
if (selected.A().IndexOf('.') > 0)
{
parentTableList.Add(selected.A());
}
}
}
finally
{
if (items != null)
{
((IDisposable)items).Dispose();
}
}

}

pyW[] columnInfo;
columnInfo = ok.r((ro)cvl, table.p(), table.q(), table.Y());

columnSet = new Sv(columnInfo);

bool isWrite;
isWrite = (cvm.q() == pko.Update || cvm.q() == pko.Upsert || cvm.q() == pko.Delete || cvm.q() == pko.Insert);
affectedRowsHandled = !isWrite;

W(l, parentTableList, columnSet, cvk, this);
if (!affectedRowsHandled)
{
l.SetOutput("@affectedrows", "1");
l.PushItem();
}
}


}
}
}

public void FireItem(MelmeTro.RSBItem row)
{
string affectedRows;

// With paging on and `B` present, `B.N` receives only rows that `B.v` accepts.
if (cvp && (B != null))
{
if (B.v(row))
{
B.N(row);
}
}
// Runs only for the first row of a write. If that row has no `@affectedrows`, it is passed to
// `Hv.iL` with a new item, an `@affectedrows` item is pushed, and the new item then goes to
// `Hv.iL` again with the current output item.
if (!affectedRowsHandled)
{
affectedRows = row.GetAttr("@affectedrows");
if (Hv.xz(affectedRows))
{
MelmeTro.RSBItem newRowInfo;
newRowInfo = l.CreateItem();
if (row.IsVectorItem())
{
newRowInfo.UseVectorItem(true);
}
Hv.iL(row, newRowInfo, false);
l.SetOutput("@affectedrows", "1");
l.PushItem();
Hv.iL(newRowInfo, l.GetOutputItem(), false);
}
affectedRowsHandled = true;
}
// Every row is pushed, after any `@affectedrows` item.
l.PushItem();
}
}

/// <summary>
/// Describes columns and acts as its own callback, so that each item from `l.Call` gets catalog and
/// schema names in `FireItem`.
/// </summary>
internal class doN : doS, MelmeTro.RSBOperation, MelmeTro.RSBCallback
{
internal string catalogName;
internal string schemaName;

public string Info()
{
string info = "";
return info;
}

public void Exec(MelmeTro.RSBContext context)
{
p(context);

// Read once for each `Exec` and written into every item that `FireItem` pushes.
catalogName = cvl.Qe();
schemaName = cvl.QM();

if (Hv.ol(cvk.GetAttr("BackwardsCompatibilityMode"), false))
{
GetLegacyColumns(context);
}
else
{
GetColumns(context);
}
}

public void GetLegacyColumns(MelmeTro.RSBContext context)
{
string newUri;

cvk.SetAttr("getallrepeatelementtags", "TRUE");

if (!Hv.xz(cvk.GetAttr("jsonpath")))
{
int x;
string[] iterArr;
int i;
string item;
x = 0;
iterArr = Hv.FV(cvk.GetAttr("jsonpath"), true, ";");
i = 0; while (i < iterArr.Length) {
item = iterArr[i];
cvk.SetAttr("repeatelement", item, x);
x+=1;
i+=1;} 
}
if (!dxj.D(cvk.GetAttr("uri")))
{

// The replacement uri comes from `dxj.N` with "JSON,TXT" and the tablename input, and is set only
// when non-empty.
newUri = dxj.N(l, cvk, "JSON,TXT", l.GetInput("tablename"));
if (!Hv.xz(newUri))
{
cvk.SetAttr("URI", newUri);
}
}

l.Call(new dGr(), cvk, this);
}

public void GetColumns(MelmeTro.RSBContext context)
{

string tableName;

pSi txtMapper;

tableName = Hv.om(cvk.GetAttr("tablename"), "");


if (Hv.om(cvk.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
{

// JSONROWS cannot run without a JSONPath; the error message quotes the format in upper case.
if (Hv.xz(cvk.GetAttr("JSONPath")))
{

throw new RSBException("JSONSysTableColumns", "A JSONPath value must be specified when using the " + cvk.GetAttr("JSONFormat").ToUpper() + " JSONFormat.");

}

txtMapper = null;
// Mapper failures are ignored, and the attributes then keep their earlier values.
try
{
txtMapper = ok.T(context, tableName, false);

cvk.SetAttr("jsonformat", txtMapper.de("jsonformat"));
cvk.SetAttr("columnspath", txtMapper.de("columnspath"));
cvk.SetAttr("columnnamepath", txtMapper.de("columnnamepath"));
cvk.SetAttr("rowspath", txtMapper.de("rowspath"));
cvk.SetAttr("rowvaluepath", txtMapper.de("rowvaluepath"));
}
catch (Exception ex)
{


}

if (Hv.xz(cvk.GetAttr("columnspath")))
{

string[] jsonPaths;
jsonPaths = Hv.DJ(cvk.GetAttr("jsonpath"), ";");
if (jsonPaths != null)
{
foreach (String jsonPath in jsonPaths) 
{

if (jsonPath.StartsWith("column:"))
{
cvk.SetAttr("columnspath", jsonPath.Substring(7));
}
else if (jsonPath.StartsWith("columnname:"))
{
cvk.SetAttr("columnnamepath", jsonPath.Substring(11));
}
else if (jsonPath.StartsWith("row:"))
{
cvk.SetAttr("rowspath", jsonPath.Substring(4));
}
else if (jsonPath.StartsWith("rowvalue:"))
{
cvk.SetAttr("rowvaluepath", jsonPath.Substring(9));
}
else
{
cvk.SetAttr("rowspath", jsonPath);
}
}
}
}

// Forced to JSONROWS whatever the mapper's jsonformat was.
cvk.SetAttr("jsonformat", "JSONROWS");
l.Call(new dGm(), cvk, this);

}
else
{

string metadataUri;
bool isRelational;
string jsonPath;

metadataUri = cvk.GetAttr("metadatadiscoveryuri");
isRelational = Hv.om(cvl.QC("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
jsonPath = null;

if (isRelational)
{

string excludePaths;
string parentTableName;
string parentTablePath;
string baseTable;
string lastTable;
string subPath;
string parentTables;
int last;
int first;
bool found;
excludePaths = null;
parentTableName = null;
parentTablePath = null;
baseTable = "";
lastTable = "";
subPath = "";
parentTables = "";
// Splits the name as `doE` does: "T.P.C" gives lastTable "C", baseTable "T", subPath "P.C" and
// parentTables "P". The mapper lookup uses lastTable when there is one, otherwise the whole name.
last = tableName.LastIndexOf('.');
if (last > 0)
{
lastTable = tableName.Substring(last + 1);
first = tableName.IndexOf('.');
baseTable = tableName.Substring(0, first);
subPath = tableName.Substring(first + 1);
if (first < last)
{
parentTables = tableName.Substring(first + 1, last - first - 1);
}
}

found = false;
try
{
txtMapper = ok.T(context, !Hv.xz(lastTable) ? lastTable : tableName, false);
metadataUri = txtMapper.de("metadatadiscoveryuri");
jsonPath = txtMapper.de("jsonpath");
excludePaths = txtMapper.de("excludepaths");
parentTableName = txtMapper.de("parenttablename");
parentTablePath = txtMapper.de("parenttablepath");
cvk.SetAttr("repeatelement", jsonPath);
// Each ';'-separated exclude path becomes an indexed excludecolumnpaths entry.
if (!Hv.xz(excludePaths))
{
string[] excluded;
int k;
excluded = Hv.DJ(excludePaths, ";");
k = 0; while (k < excluded.Length) {
cvk.SetAttr("excludecolumnpaths", excluded[k], k);
k+=1;}
}
cvk.SetAttr("parenttablename", parentTableName);
cvk.SetAttr("parenttablepath", parentTablePath);
found = true;
}
catch (Exception ex)
{

}

// Fallback order: the base table's mapper, then the jsonpath attribute, then an error.
// parenttablepath gets ".P" appended as in `doE`.
if (Hv.xz(jsonPath) && !Hv.xz(baseTable))
{

try
{
txtMapper = ok.T(context, baseTable, false);
metadataUri = txtMapper.de("metadatadiscoveryuri");
jsonPath = txtMapper.de("jsonpath");
}
catch (Exception ex)
{

}

if (Hv.xz(jsonPath))
{
jsonPath = cvk.GetAttr("jsonpath");
}

if (Hv.xz(jsonPath))
{
throw new RSBException("JSONGet", "Vertically flattening tables defined in RSD files is not permitted.  A JSONPath must be specified to vertically flatten this table.");
}

string pTablePath;
pTablePath = doS.A(cvk, jsonPath, baseTable, subPath, Hv.om(cvl.QC("DataModel"), "DOCUMENT"));
cvk.SetAttr("parenttablepath", (Hv.xz(parentTables) ? pTablePath : (pTablePath + "." + parentTables)));
}
else if (!found)
{
return;
}
}
else
{

string baseTable;
string subPath;
int separator;
baseTable = "";
subPath = "";
// The document model splits only at the first dot. The mapper is looked up by the base table when
// there is one, otherwise by the whole name.
separator = tableName.IndexOf('.');
if (separator > 0)
{
baseTable = tableName.Substring(0, separator);
subPath = tableName.Substring(separator + 1);
}

try
{
txtMapper = ok.T(context, !Hv.xz(baseTable) ? baseTable : tableName, false);
metadataUri = txtMapper.de("metadatadiscoveryuri");
jsonPath = txtMapper.de("jsonpath");
}
catch (Exception ex)
{

}

if (Hv.xz(jsonPath))
{
jsonPath = cvk.GetAttr("jsonpath");
}

doS.A(cvk, jsonPath, baseTable, subPath, Hv.om(cvl.QC("DataModel"), "DOCUMENT"));
}

// Without a discovery uri, `dxj.x` runs and the first uri attribute becomes the metadata uri.
if (Hv.xz(metadataUri))
{
dxj.x(l, cvk, cvj, h);
metadataUri = cvk.GetAttr("uri", 0);
}
cvk.SetAttr("uri", metadataUri);
cvk.SetAttr("getallrepeatelementtags", "TRUE");
l.Call(new dGm(), cvk, this);
}
}

public void FireItem(MelmeTro.RSBItem row)
{
l.SetOutput("BaseCatalogName", catalogName);
l.SetOutput("BaseSchemaName", schemaName);
l.PushItem();
}
}
}
