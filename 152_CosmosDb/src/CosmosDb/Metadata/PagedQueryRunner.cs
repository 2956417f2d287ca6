/*
 * Runs a query as several pages read in turn and merges their rows into one output. Execute either
 * loads the pages or passes Lr to context.rd. LoadPages builds one QueryPage per slot, stores each
 * in the state store under its index and, when LL is set, reads page zero alone to seed the shared
 * request. ReadPages then visits the pages round-robin, maps each row into a common key index,
 * emits it and records a rows@next token of the form count:index for resuming. Pages that finish
 * or fail are released and their slots cleared.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal class PagedQueryRunner {
    
public void Execute(RequestContext context, PagingContext paging) {
bool skip = !paging.LI();
if (!skip) {
LoadPages(context,paging);
}else {
context.rd(paging.Lr());
}
}
/// <summary>
/// ReadPages writes the rows@next token as count:index so that a later call can resume. Example:
/// "40:2" gives RowsBefore 40, clears IsInitial and starts reading at page 2.
/// </summary>
private static void LoadPages(RequestContext context, PagingContext paging) {
ConnectionHandle connection = (ConnectionHandle)context.rN("connection");
IStateStore stateStore = (IStateStore)context.rN("statestore");
LoadState state = new LoadState();
string rowsNext = context.rS("rows@next");
int startIndex = 0;
QueryPage[] pages;
int count,index;
PageHolder holder;
KeyIndex keyIndex;
ConnectionProperties props;
QueryPage page;
QueryPage[] firstPages;
bool skip = ConnectionStringUtil.cI(rowsNext);
if (!skip) {
state.RowsBefore = ConnectionStringUtil.co(PathHelper.P(rowsNext,0,rowsNext.IndexOf(':')));
state.IsInitial = false;
startIndex = ConnectionStringUtil.co(PathHelper.u(rowsNext,rowsNext.IndexOf(':') + 1));
}
pages = null;
// Resuming reuses the pages kept in the state store; a missing holder leaves a null slot, which
// ReadPages counts as exhausted.
skip = ConnectionStringUtil.cI(rowsNext);
if (!skip) {
count = paging.Le();
pages = new QueryPage[count];
index = 0;
while (index < pages.Length) {
holder = (PageHolder)stateStore.XF(string.Concat(index));
skip = holder == null;
if (!skip) {
pages[index] = holder.Page;
}
index++;
}
}else {
// The first load stores a new KeyIndex under sharedkeyindex; later loads reuse it, so every page
// maps columns into the same index.
keyIndex = new KeyIndex();
skip = !(context.rN("sharedkeyindex") == null);
if (!skip) {
context.Xv("sharedkeyindex",keyIndex);
}else {
keyIndex = (KeyIndex)context.rN("sharedkeyindex");
}
count = paging.Le();
pages = new QueryPage[count];
index = 0;
while (index < count) {
props = context.et();
ConnectionStringUtil.CX(context.eF(),props,false);
page = new QueryPage();
page.KeyIndex = keyIndex;
page.Index = index;
// Ge receives state.SharedRequest, which is still null for page zero and, when LL is set, holds
// page-zero values for the later pages.
paging.Ge(props,state.SharedRequest,index);
ConnectionProperties target = props;
string key = "connectionid";
// connectionid joins the connection's Qu value, the page suffix and the page index, so each page
// gets its own id; QueryPage.Reconnect builds it the same way.
object[] parts = new object[5];
parts[0] = connection.Qu();
parts[1] = "-";
parts[2] = page.ConnectionSuffix;
parts[3] = "-";
parts[4] = index;
target.UN(key,string.Concat(parts));
page.Query = context.Xr(paging.Lr(),props);
page.Query.rZ(paging.Lo() * 2);
page.Query.eh(- 1);
page.Query.eS(1);
page.Query.rb(0);
page.Context = context;
page.IsFirst = paging.LL() && index == 0;
page.Connection = connection;
page.PageNumber = index;
page.Paging = paging;
page.CreateSession();
pages[index] = page;
holder = new PageHolder(page);
stateStore.dF(string.Concat(index),holder);
// With LL set, page zero is read alone (one row, firstOnly) before the other pages are built, so
// SharedRequest is filled before they call Ge. If ReadPages released page zero, the load ends. If
// page zero has a null RowsNextToken, no further pages are created and their slots stay null.
skip = !paging.LL() || index != 0;
if (!skip) {
QueryPage[] single = new QueryPage[1];
single[0] = pages[0];
firstPages = single;
state.SharedRequest = context.et();
state.SharedRequest.rI(true);
ReadPages(context,connection,paging,firstPages,state,true,1,0);
skip = !(firstPages[0] == null);
if (!skip) {
pages[0] = null;
return;
}
skip = !(firstPages[0].RowsNextToken == null);
if (!skip) {
break;
}
}
index++;
}
}
// The main read allows Lo rows per slot. Example: Lo 50 and 4 slots give maxRows 200, with 50 rows
// per page per visit.
ReadPages(context,connection,paging,pages,state,false,paging.Lo() * pages.Length,startIndex);
}
/// <summary>
/// Cycles through the slots from startIndex, wrapping to 0. A full pass that finds only null slots,
/// or reaching maxRows, ends the read. In firstOnly mode the outer condition is always true, and
/// the loop ends after page zero's turn.
/// </summary>
private static void ReadPages(RequestContext context, ConnectionHandle connection, PagingContext paging, QueryPage[] pages, LoadState state, bool firstOnly, int maxRows, int startIndex) {
KeyIndex lockedKeys = default;
ConnectorException error = null;
KeyIndex keyIndex = null;
int emptyCount = 0;
int index = startIndex;
int fetchArg = 0;
int rowsPerPage = maxRows / pages.Length;
IStateStore stateStore = (IStateStore)context.rN("statestore");
int rowCount = 0;
while (rowCount < maxRows && pages.Length > 0 || firstOnly) {
bool skip = !(index == pages.Length);
if (!skip) {
index = 0;
}
// emptyCount is reset at the start of each pass and counts null slots; when it equals the slot
// count at the next wrap, every page is done.
skip = index != 0 || !(emptyCount == pages.Length);
if (!skip) {
break;
}
skip = !(index == 0);
if (!skip) {
emptyCount = 0;
}
QueryPage page = pages[index];
skip = !(page == null);
if (!skip) {
emptyCount++;
}else {
skip = page == null;
if (!skip) {
skip = page.IsFirst == firstOnly;
if (!skip) {
page.IsFirst = firstOnly;
}
ConnectionProperties row = null;
int pageRows = 0;
while ((page.Query.rb(fetchArg) && (row = page.AcquireConnection()) != null) || (state.IsInitial && !page.Query.oK())) {
fetchArg = 0;
// A page emits at most rowsPerPage plus one rows per visit before the next page gets its turn.
skip = pageRows <= rowsPerPage;
if (!skip) {
break;
}
skip = row != null || !page.Query.oX();
if (!skip) {
row = page.AcquireConnection();
}
skip = !(row == null);
if (!skip) {
break;
}
KeyIndex rowKeys = (KeyIndex)row.op();
// The first row with oG true while IsInitial is set clears the flag. In firstOnly mode, that row's
// columns whose rv is 1 are copied into SharedRequest. Column names are read under a lock on the
// row's key index.
skip = !state.IsInitial || !row.oG();
System.Collections.IEnumerator enumerator;
System.IDisposable disposable;
if (!skip) {
state.IsInitial = false;
skip = !firstOnly;
if (!skip) {
ValueList<string> columns = new ValueList<string>();
bool lockTaken = false;
try {
Monitor.Enter(lockedKeys = rowKeys,ref lockTaken);
KeyCursor cursor = RowReaderFactory.WL(rowKeys);
while (cursor.oI()) {
columns.Add((string)cursor.oo());
}
}finally {
skip = !lockTaken;
if (!skip) {
Monitor.Exit(lockedKeys);
}
}
enumerator = columns.GetEnumerator();
try {
while (enumerator.MoveNext()) {
string column = (string)enumerator.Current;
skip = !(row.rv(column) == 1);
if (!skip) {
state.SharedRequest.UN(column,row.rw(column));
}
}
}finally {
disposable = enumerator as System.IDisposable;
skip = disposable == null;
if (!skip) {
disposable.Dispose();
}
}
}
}else {
// While the load is still initial, rows are copied into eM under the same lock and emitted without
// key mapping; after that, rows whose oG is false are skipped.
skip = !state.IsInitial;
if (!skip) {
bool copyLockTaken = false;
try {
Monitor.Enter(lockedKeys = rowKeys,ref copyLockTaken);
ConnectionStringUtil.CX(row,context.eM(),false);
}finally {
skip = !copyLockTaken;
if (!skip) {
Monitor.Exit(lockedKeys);
}
}
context.ey();
continue;
}
skip = row.oG();
if (!skip) {
continue;
}
}
context.eM().rI(true);
// keyIndex starts as the first row's own index and switches to the page's shared index when their
// hash codes differ.
skip = !(keyIndex == null);
if (!skip) {
keyIndex = (KeyIndex)row.op();
}
RowBuffer buffer = (RowBuffer)row.oN();
skip = keyIndex.GetHashCode() == page.KeyIndex.GetHashCode();
// Rebuilds the buffer in shared-index order and appends unknown columns at the end. Example: with
// a shared index of id:0 and name:1 and a row holding id and age, age gets slot 2, the buffer is
// padded with nulls, and each value lands at its shared slot.
if (!skip) {
keyIndex = page.KeyIndex;
buffer = new RowBuffer(keyIndex.s());
ValueList<string> columns = new ValueList<string>();
bool keysLockTaken = false;
try {
Monitor.Enter(lockedKeys = rowKeys,ref keysLockTaken);
KeyCursor cursor = RowReaderFactory.WL(rowKeys);
while (cursor.oI()) {
columns.Add((string)cursor.oo());
}
}finally {
skip = !keysLockTaken;
if (!skip) {
Monitor.Exit(lockedKeys);
}
}
enumerator = columns.GetEnumerator();
try {
while (enumerator.MoveNext()) {
string column = (string)enumerator.Current;
skip = keyIndex.ContainsKey((object)column);
if (!skip) {
keyIndex.l(column,(object)keyIndex.s());
}
while (buffer.W() < keyIndex.s()) buffer.Add(null);
buffer.E((object)row.Up(column,0),(int)keyIndex.q(column));
}
}finally {
disposable = enumerator as System.IDisposable;
skip = disposable == null;
if (!skip) {
disposable.Dispose();
}
}
}
// The page's continuation token is captured once, from the first mapped row after the token was
// cleared.
skip = !ConnectionStringUtil.cI(page.RowsNextToken);
if (!skip) {
page.RowsNextToken = paging.UF(row,index);
}
context.eM().rL(keyIndex);
context.eM().rF(buffer);
// rows@next is updated before the row is emitted and includes rows from earlier calls, so it
// reflects this row's position and page.
context.XJ("rows@next",string.Concat(rowCount + state.RowsBefore + 1,":",index));
rowCount++;
// rowCount counts every mapped row toward maxRows, while pageRows counts only the rows that oy
// accepted and ey emitted.
skip = !paging.oy(context.eM());
if (!skip) {
context.ey();
pageRows++;
}
skip = !(rowCount == maxRows);
if (!skip) {
break;
}
}
// When oK reports the page done, the first error seen is kept. A page with an error, or without a
// continuation token, is released through NG and its slot cleared. Otherwise it gets a new
// session, and Reconnect queries the next batch. An exception during release becomes a
// MultiThreadError unless an error is already held.
skip = !page.Query.oK();
if (!skip) {
skip = page.GetLastError() == null || error != null;
if (!skip) {
error = page.GetLastError();
}
skip = error == null && !ConnectionStringUtil.cI(page.RowsNextToken);
if (!skip) {
try {
stateStore.XF(string.Concat(index)).NG();
}catch (System.Exception ex) {
skip = !(error == null);
if (!skip) {
error = new ConnectorException("MultiThreadError",ConnectionStringUtil.PY(ex));
}
}
pages[index] = null;
}else {
page.CreateSession();
page.Reconnect();
}
skip = !firstOnly;
if (!skip) {
break;
}
}
// A held error is thrown only after the page's cleanup.
skip = error == null;
if (!skip) {
throw error;
}
skip = !(rowCount == maxRows);
if (!skip) {
break;
}
}
}
index++;
}
}
}

}
