/*
 * Prepares an update request. Wf sets U from AHK settings. For mailfolders it looks in the query
 * criteria for a parentfolderid, so the target becomes that folder's childFolders.
 * ExtendedProperties updates build their own post body from the query's columns and call u with
 * "update". Every other entity goes through base.yv, and the z override decides which column
 * values are passed to the inner z and sets N's link.
 */
using System;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AUG : QYH, Yl {
protected internal Hzr m = null;
internal string U = "";

protected internal vvU ebt;
public void Wf(QQU context) {
base.D(context);
q("");
dsv = "4.0";
AUc.q(((QFF)this).N);
AHK settings = new AHK();
settings.A(dsn);
this.U = settings.Hd();
m = (Hzr)context.Ox("query");
HGB criteria = m.ae();
dsq = false;
bool hasParentFolder = false;
string parentFolderId = "";
// Only the first criterion whose lowercase name starts with parentfolderid is used; the loop
// breaks there even when its value fails the rH.Le test.
if (this.U.ToLower().StartsWith("mailfolders")) {
HpO<HYY> enumerator = criteria.Pg().M();
try {
while (enumerator.MoveNext()) {
HYY condition = enumerator.Current;
if (condition.u().ToLower().StartsWith("parentfolderid")) {
vUr value = condition.PQ().PE();
parentFolderId = value.F("");
if (!rH.Le(parentFolderId)) {
hasParentFolder = true;
}
break;
}
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
}
// With a parent folder, dtu joins settings.r(), U, a slash and the id after rH.Lp, and H becomes
// childFolders; otherwise H is U in lower case.
if (hasParentFolder) {
dtu = string.Concat(settings.r(), this.U, "/", rH.Lp(parentFolderId));
H = "childFolders";
} else {
H = this.U.ToLower();
dtu = settings.r();
}
if (rH.Dm(this.U, "ExtendedProperties")) {
string entity = settings.A("Entity", "");
string entityId = settings.A("EntityId", "");
// The entity name plus s names the collection. For example, Entity "Message" with EntityId "x1"
// gives H "messages" and appends "messages/x1" to dtu.
H = string.Concat(entity.ToLower(), "s");
dtu = string.Concat(dtu, H, "/", entityId);
((QFF)this).N.gx("postdata", BuildPostData(settings.HI(), settings.HO()));
((QFF)this).N.gx("useetags", "false");
u(context, null, new Qpp(), H, "", dtu, "update", null);
} else {
base.yv(context);
}
}
/// <summary>
/// Writes one JSON node per query column under json/ plus the column's other:insertxpath. A column
/// is skipped only when rH.DF, defaulting to true, gives false for other:includeinpostdata.
/// </summary>
string BuildPostData(Hzr query, pd columns) {
dF writer = new dF();
HpO<HYY> enumerator = query.s().Pg().M();
try {
while (enumerator.MoveNext()) {
HYY column = enumerator.Current;
vvU info = columns.A(column.c());
if (rH.DF(info.dE("other:includeinpostdata"), true)) {
writer.X(string.Concat("json/", info.dE("other:insertxpath")), column.PQ().PE().F(""), ez.sR(info.Y(), dT<dr>.k));
}
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
return writer.ToString();
}
/// <summary>
/// ExtendedProperties skip this loop and the link entirely, since their body was built in Wf.
/// </summary>
public override void z(Hzr query, pd columns, vQl table, string path, vJd<string, vvU> values) {
if (!rH.Dm(this.U, "ExtendedProperties")) {
HpO<HYY> enumerator = query.s().Pg().M();
try {
while (enumerator.MoveNext()) {
HYY column = enumerator.Current;
if (columns.s(column.c())) {
vvU info = columns.A(column.c());
ebt = AUc.k((SA)dsu, table.Y());
string value = column.PB() ? "" : column.PQ().PE().M("", dsu.ad().r());
// The column matching ebt.w() for the table, and reflectvalue columns, are not passed to the inner
// z; a column for which PB() holds sends an empty value.
bool isRegularColumn = (ebt == null || !rH.Dm(column.c(), ebt.w())) && !rH.DF(info.dE("other:reflectvalue"), false);
if (isRegularColumn) {
z(info, value, table, path, values);
}
}
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
string link = this.c(this.Y(columns, query), o(table), "  ", path);
((QFF)this).N.gx("link", link);
}
}

public string WI() {
return "";
}
}
}
