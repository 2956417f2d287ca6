/*
 * Runs an OData 4.0 listing query configured from an AHK built on the query's criteria, passing
 * ConsistencyLevel/eventual to N.gx as a header. For mailfolders it can also walk child folders:
 * Nf queues a childFolders URL for each returned folder while the depth limit allows. The new
 * depth is recorded in depthById, and that map is handed to ez.HD under the key depthById. A later
 * Wf that sees rows@next reads the map back through ez.sC and restores currentDepth for the folder
 * it resumes. Errors naming undiscoverable or REST-disabled mailboxes become HQK, and errors with
 * ErrorInvalidId are swallowed.
 */
using System;
using EvdeFen.Extensions;

namespace belmelia {
internal class AHU : QYv, Yl {
protected internal Hzr B = null;
protected internal AHK J;
protected internal string ebu = null;
/// <summary>
/// Read from DirectoryRetrievalDepth with a default of 5. A value of -1 removes the limit in both
/// Nf and QueueChildFolders.
/// </summary>
private int maxDepth;
/// <summary>
/// Maps a folder id to the depth its child listing runs at; each queued child gets currentDepth +
/// 1.
/// </summary>
private vJd<string, int> depthById = new vJd<string, int>();

private int currentDepth = 0;

/// <summary>
/// Set in Wf from rH.Le on the id criterion that ez.sB returns; Nf only expands folders when it is
/// true.
/// </summary>
private bool noIdFilter = false;

public void Wf(QQU context) {
base.D(context);
q("");
dsv = "4.0";
this.U = 999;
this.maxDepth = dsu.Tf("DirectoryRetrievalDepth", 5);
AUc.q(((QFF)this).N);
B = (Hzr)context.Ox("query");
noIdFilter = rH.Le(ez.sB(B.i().PS(), "id"));
ebu = B.s().Y();
dsq = false;
this.J = new AHK((HYF)B.i().PS());
f = this.J;
this.J.A(dsn);
((QFF)this).N.gx("header:name", "ConsistencyLevel");
((QFF)this).N.gx("header:value", "eventual");
dtx = this.J.r();
if (this.J.HH()) {
this.v = dtx;
}
H = this.J.G();
d = this.J.HU();
f.vA(this.J.Hv());
f.vF(true);
C = this.J.HA();
if (!rH.Le(this.J.HQ())) {
((QFF)this).N.gx("customurlparams", this.J.HQ());
}
// CalendarView queries set W to false.
if (B != null && rH.Dm(ebu, "CalendarView")) {
this.W = false;
}
if (rH.Dm(ebu, "mailfolders")) {
// A rows@next value means this call continues an earlier page. The folder id is taken from the
// path left after rH.CK with J.r() plus a slash, up to its first slash.
if (!rH.Le(dsn.OO("rows@next"))) {
string nextPath = rH.CK(dsn.OO("rows@next"), this.J.r() + "/", "");
if (!rH.Le(nextPath)) {
string folderId = QTA.X(nextPath, 0, nextPath.IndexOf("/"));
depthById = (vJd<string, int>)ez.sC(ez.Xk(context), "depthById");
// The depth is restored only if the saved map exists, is non-empty and holds this folder.
// Otherwise currentDepth stays 0.
if (depthById != null && depthById.n() != 0 && depthById.ContainsKey((object)folderId)) {
// rows@next containing skip reads the depth with depthById.b; any other value uses depthById.j.
if (rH.CQ(context.OO("rows@next"), "skip", true)) {
currentDepth = depthById.b(folderId);
} else {
currentDepth = depthById.j(folderId);
}
}
}
} else if (this.J.v.ContainsKey((object)"parentfolderid") && !this.J.v.ContainsKey((object)"id")) {
QueueChildFolders(((QFF)this).N, false);
}
}
if (rH.Dm(ebu, "users")) {
f.vM("ExpandAll");
}
try {
A(context);
} catch (OW ex) {
string message = rH.sF(ex);
// Each of these three messages is turned into HQK; the check is on the message text only.
if (message.Contains("Resource could not be discovered.") || message.Contains("REST API is not yet supported for this mailbox.") || message.Contains("MailboxNotEnabledForRESTAPI")) {
throw new HQK(message);
}
// Messages containing ErrorInvalidId end the call quietly, with no rethrow.
if (!rH.CQ(message, "ErrorInvalidId", true)) {
throw;
}
}
}
/// <summary>
/// Always adds $count=true&amp; to customqueryoptions. ExtendedProperties queries also set expand,
/// map json/id to entityid and navigate into singleValueExtendedProperties.
/// </summary>
public override void lH() {
((QFF)this).N.gx("customqueryoptions", "$count=true&");
if (rH.Dm(B.s().Y(), "ExtendedProperties")) {
((QFF)this).N.gx("expand", f.w());
((QFF)this).N.gx("elementmap:path", "json/id");
((QFF)this).N.gx("elementmap:name", "entityid");
((QFF)this).N.gx("pushOnNavigation", "singleValueExtendedProperties");
I = "singleValueExtendedProperties";
}
}
protected internal override string Jy(string entity, HBv<vvU> columns, bool primaryOption, bool secondaryOption) {
string select = base.Jy(entity, columns, primaryOption, secondaryOption);
// Nf needs the child folder count, so the select gains ",childfoldercount" when it is missing. For
// example, "id,displayName" becomes "id,displayName,childfoldercount". An empty select is left
// alone.
if (rH.Dm(ebu, "mailfolders") && !rH.Le(select) && !rH.CQ(select, "childFolderCount", true)) {
select += ",childfoldercount";
}
return select;
}
public override void Nf(QdM row) {
if (rH.Dm(ebu, "mailfolders") && noIdFilter) {
// With the default maxDepth of 5, rows read at depths 0 through 4 queue their children; at depth 5
// they do not.
if (this.maxDepth > currentDepth || this.maxDepth == -1) {
QueueChildFolders(row, true);
}
}
base.Nf(row);
}
void QueueChildFolders(QdM row, bool queueNextPage) {
// Stops at the depth limit unless a parentfolderid criterion is present, which always gets its one
// child listing.
if (currentDepth >= this.maxDepth && this.maxDepth != -1 && !this.J.v.ContainsKey((object)"parentfolderid")) {
return;
}
string folderId = row.BI("id");
// A row with no id, as in the initial call from Wf, takes the folder id from the parentfolderid
// criterion; J.v.j is then called on that key.
if (rH.Le(folderId) && this.J.v.ContainsKey((object)"parentfolderid")) {
folderId = this.J.v.b("parentfolderid");
this.J.v.j("parentfolderid");
}
dtx = this.J.r() + "/" + folderId + "/childFolders";
depthById.k(folderId, currentDepth + 1);
// From Nf the URL goes onto the page provider and the updated map is stored for later pages. From
// Wf it becomes v, the request about to run.
if (queueNextPage) {
Hve pages = (Hve)dsn.Ox("pageprovider");
pages.JR(dtx);
ez.HD(ez.Xk(dsn), "depthById", depthById);
} else {
this.v = dtx;
}
}
}
}
