/*
 * Reads a query result page by page: rows come from the inner result set, and when its page runs
 * out the next page is fetched from the query state and loaded into that same inner object with
 * SetSource. rowOffset counts the rows in pages already passed, so Seek and GetCount work with
 * absolute row numbers while the inner set only knows its own page. When SetBufferSize is called
 * with a positive size, a snapshot of each page's state is kept in a ResultBuffer, so the set can
 * return to the first page and replay later pages without reading them again. Registered handlers
 * are told before each new page is read.
 */
using System;

namespace DataProvider{
internal sealed class BufferedResultSet:ColumnFilteringAccessor{
IQueryState queryState;
RecordList2<IConnectionHandler>handlers;
/// <summary>
/// Index of the current page among those seen, with 0 for the first page; it picks which snapshot
/// FetchNext replays from the buffer.
/// </summary>
int bufferIndex;
/// <summary>
/// Count of rows in all pages before the current one; it is added to page-relative indexes to make
/// absolute ones.
/// </summary>
int rowOffset;
ResultBuffer buffer;
public BufferedResultSet(IDatabaseEx p,IQueryState t,ResultSetBase i):base(p, i){
queryState=t;
bufferIndex=0;
rowOffset=0;
handlers=new RecordList2<IConnectionHandler>();}
public void SetBufferSize( int size){
if ( size > 0 ) {
    ((ResultSetBase)inner).SetBuffered ( true );
    buffer = new ResultBuffer ( size );
    // Item 0 is the state of the page already loaded, which IsNullable restores to go back to the
    // start.
    buffer.Append ( ((ResultSetBase)inner).SaveState () );
}
}

public override bool HasPreviousRow(){
if ( !inner.HasPreviousRow() ) {
// The inner set ran out of rows on this page, so move on to the next page.
return this.FetchNext();
}
return true;
}

public override bool Seek(int rind){
if (rind==-1){
if (buffer != null && buffer.GetItemCount () > 0) {
// With snapshots kept, going back to the start means restoring the first page, which works only
// while no snapshot has been counted as consumed.
return this.IsNullable ();
}else{
if (bufferIndex > 0) {
// Without a buffer, pages already passed can't be read again, so only the first page can be
// rewound.
return false;
} else {
rowOffset = 0;
return inner.Seek(-1);
    }
}
} else {
if (rind<rowOffset){
throw new DetailedException ( "QueryResultSet", ErrorFactory5.Format ( "Index out of range: The index must be between {0} and {1}.", new object[] { rowOffset, rowOffset+((ColumnFilteringAccessor)inner).GetDepth()-1 } ) );
}
// Converts an absolute index to a page index: rowOffset 10 and rind 12 give inner.Seek(2). Indexes
// past this page are left to the inner set to judge.
int target=rind-rowOffset;
return inner.Seek(target);
}}

public override void Accept(IConnectionHandler handler){
if (handler!=null && ! handlers.Contains(handler)){
    handlers.Add(handler);
}}

public override void Rewind(){
// Runs only once. A failure while closing the query state is logged as a warning and does not stop
// the base Rewind.
if (!rewound){
if (buffer != null) {
    buffer.Reset ();
}
handlers.Clear();
bufferIndex=0;
rowOffset=0;
if (queryState != null){
try{
queryState.Close();}catch(Exception e){
typeInfo.Write(1, LogEntry.ExecPageLog.WithMessage("Warning"), StringUtil.GetMessage(e), new object[0]);}}
base.Rewind();}}

public override int GetColumnCount(){
int a=inner.GetColumnCount();
return a;
}

public override ConnectionSettings5[] GetColumns(){
ConnectionSettings5[] s=inner.GetColumns();
return s;
}

public override int GetCount(){
// Rows in the pages passed plus the inner set's own count.
int a=rowOffset+((ResultSetBase)inner).GetCount();
return a;
}

public override bool HasColumn(int d){
// The range runs from -1 up to the current page's row count, so this moves within the page rather
// than testing a column.
if ( d >= -1 && d < this.GetOrdinalBase ()) {
inner.Seek(d);
return true;
} return false;
}

public override int GetOrdinalBase(){
int depth=((ResultSetBase)inner).GetDepth();
return depth;
}

public override void SetOrdinalBase(int size){
if ( buffer != null ) {
    buffer.SetPageSize ( size );
}
}
public override int GetFieldCount(){
if ( buffer != null ) {
return buffer.GetPageSize ();
}
return 0;
}

public override bool IsNullable(){
if (buffer != null && buffer.GetConsumedCount () == 0){
    object obj = buffer.GetItem ( 0 );
    ((ResultSetBase)inner).RestoreState(obj);
    bufferIndex=0;
    rowOffset=0;
    return true;
} return false;
}

public override bool IsOpen(){
bool fetched=FetchNext();
return fetched;
}

public override bool IsClosed(){
bool a=true;
return a;
}

public IQueryState GetSource(){
IQueryState a=queryState;
return a;}

bool FetchNext(){
bufferIndex++;
ResultSetBase current=(ResultSetBase)inner;
// Past the last kept snapshot, or with no buffer, a new page must be read; otherwise a saved page
// is replayed.
if ( buffer == null || bufferIndex >= buffer.GetItemCount () ) {
    object obj = this.ReadNextPage ();
    if ( obj == null ) {
        return false;
    }
    // GetDepth still gives the finished page's row count here, before SetSource replaces it. For
    // example, pages of 10 and then 5 rows leave rowOffset at 10 on the second page.
    rowOffset = rowOffset + current.GetDepth ();
    current.SetSource ( obj );
    if ( ! current.HasPreviousRow () ) {
        // An empty page is skipped by fetching again, and its depth adds nothing to rowOffset.
        return this.FetchNext ();
    } else {
        if ( buffer != null ) {
            buffer.Append ( ((ResultSetBase)inner).SaveState () );
        }
        return true;
    }
} else {
    object saved = buffer.GetItem ( bufferIndex );
    rowOffset += current.GetDepth ();
    current.RestoreState ( saved );
    return inner.HasPreviousRow ();
}
}

object ReadNextPage(){
if ( queryState == null ) {
    return null;
}
try{
// A null return means there are no more pages and makes FetchNext return false.
if ( !queryState.WaitForNextRows () ) {
    return null;
}
for ( int i = 0; i < handlers.Length (); i ++ ) {
    handlers.GetAt ( i ).OnPageRead ( this );
}
if (queryState is IQueryStateExtended) {
    return ((IQueryStateExtended)queryState).GetCurrentRows ();
}
return queryState.ReadPage ();
}catch(Exception e){
if (typeInfo != null) {
    typeInfo.WriteError ( 0, LogEntry.SqlResultSetLog, e );
}
throw new DetailedException ( "", ExceptionFormatter.GetMessage ( e ), e );
}}

/// <summary>
/// Keeps page snapshots in order. consumed counts the oldest ones beyond the newest pageSize; they
/// are counted but not removed.
/// </summary>
internal sealed class ResultBuffer {
    RecordList2<object> items;
    int pageSize;
    int consumed;

    public ResultBuffer ( int l ) {
        pageSize = l;
        items = new RecordList2<object> ();
        consumed = 0;
    }

    public int GetConsumedCount () {
        return consumed;
    }

    public void SetPageSize ( int l ) {
        pageSize = l;
        this.Trim ();
    }

    public int GetPageSize () {
        return pageSize;
    }

    public void Append ( object o ) {
        items.Add ( o );
        this.Trim ();
    }

    public object GetItem ( int l ) {
        return items.GetAt ( l );
    }

    public int GetItemCount () {
        return items.Length ();
    }

    void Trim () {
        if ( pageSize <= 0 ) {
            return;
        }
        // This only ever raises consumed, up to item count minus pageSize: with pageSize 2 and 5
        // items, consumed moves from 0 to 3. A pageSize of 0 or less sets no limit.
        for ( int l = consumed; l < GetItemCount () - pageSize; l ++ ) {
            consumed = l + 1;
        }
    }

    public void Reset () {
        items.Clear ();
        consumed = 0;
    }
}
}}
