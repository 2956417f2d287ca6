using System;
using System.Collections.Generic;
using System.Collections;
using QueryEngine;

namespace QueryEngine
{

internal class UnionQueryExecutor : QueryCursor
{
private DbConnection2 leftReader; //Data Reader for "Left Query"
private DbConnection2 rightReader; //Data Reader for "Right Query"
private ColumnSource leftQuery;
private ColumnSource rightQuery;
private HashSet<int> seenRows;
private ColumnMetadata[] leftColumns;
private ColumnMetadata[] rightColumns;
private bool bottomStarted;
private DataValueConverter converter;
private bool bottomDeferred;
private IRowVisitor currentRow;
private ExecutionContext context;
private SynchronizedTable<string, TypedList<ColumnMetadata>> columnMap = new SynchronizedTable<string, TypedList<ColumnMetadata>>();
internal UnionQueryExecutor(BaseProvider provider, ExecModelBase model, WrappedQuery ftmTmp, ExecMode mode, ScopeFlag scope) : base(provider, model, ftmTmp.GetInnerQuery().GetPrimaryField(), mode, scope)
{
// Only UNION and UNION ALL are executed. Plain Union turns on duplicate removal, and for UNION ALL
// seenRows stays null.
if (ftmTmp.GetOptions() == JoinFlag.Intersect || ftmTmp.GetOptions() == JoinFlag.Except)
{
throw new Exception(ftmTmp.GetOptions() + " is not supported.");
}
if (ftmTmp.GetOptions() == JoinFlag.Union)
{
seenRows = new HashSet<int>();
}
leftQuery = ftmTmp.GetInnerQuery();
rightQuery = ftmTmp.GetRightQuery();
converter = model.GetConnection().Ky();

}
protected override void ReleaseState(DbConnection2 reader)
{
base.ReleaseState(reader);
// The left reader is released by the base class, but the right reader is owned here.
if (rightReader != null)
rightReader.Dispose();
}

//Execute Query and return reader.
private DbConnection2 ExecuteQuery(ColumnSource query, ExecutionContext queryContext, IRowVisitor row, int iSchemaOnly, string side)
{
Exception err=null;
DbConnection2 reader = null;
try{
if (ExecModel.TraceEnabled) ExecModel.TraceEnter("*** Executing " + side + " union query " + (iSchemaOnly == 2 ? "(Schema only) " :"") + "*** ");
reader = PushQueryToProvider(query, row, iSchemaOnly, queryContext);
}catch(Exception ex){err=ex; throw;}finally{ExecModel.TraceExit(err, reader);}
return reader;
}
///<summary>Execute the query</summary>
protected override DbConnection2 OpenState(ExecutionContext executionContext, QueryField ftg, ColumnMetadata[] columns, IRowVisitor row, int schemaFlags)
{
currentRow = row;
context = executionContext;
leftReader = ExecuteQuery(leftQuery, executionContext, row, schemaFlags, "top");

//This flag is defined for performance optimization purposes.
if (ColumnFlagHelper.TestFlagEight(schemaFlags))
{
//Both sides need not be fetched when only meta data displayed.
QueryField leftQueryCol = leftQuery.GetPrimaryField();
QueryField rightQueryCol = rightQuery.GetPrimaryField();
 
// If the tabl is schema only and both queries are from the same table then one of the queries
// should not be fetched for getting the schema. The other query takes care of correct schema.
if (IdentifierComparer.NamesEqual(leftQueryCol.GetColumnName(),rightQueryCol.GetColumnName()))
{ 
// Both sides read the same table, so the bottom side only needs its schema. The top reader already
// gives the correct columns.
schemaFlags = 2;
}
}
// Return the schema only for right query.
else  if (!ColumnFlagHelper.TestFlagTwo(schemaFlags) && executionContext.co().eK().h())
{
// The bottom query is run as schema only here and run for real in NextCombinedRow after the top
// rows are used up. Its metadata is still needed now for ResolveColumns.
bottomDeferred = true;
schemaFlags = 2;
}	
rightReader = ExecuteQuery(rightQuery, executionContext, row, schemaFlags, "bottom");
DbConnection2 reader = this.leftReader;
return reader;
}
///<summary>Get metadata for output columns for each query </summary>

protected override ColumnMetadata[] ResolveColumns(DbConnection2 reader, ExecutionContext executionContext)
{
leftColumns = base.ResolveColumns(reader, executionContext);

//Metadata for right query
rightColumns = rightReader.GetColumns();

MergeColumns(); //Validate and store output column metadata merging both queries .
ColumnMetadata[] rtn = leftColumns;
return rtn;
}

/* Remove the duplicate or merge columns with the same data type and assign common names. */
private void MergeColumns()
{
// The two sides are paired by position, so a count mismatch fails before any column is merged.
if (leftColumns.Length != rightColumns.Length)
{
throw new Exception("Queries combined using a UNION must have an equal number of items in their target lists. Top query items: " + leftColumns.Length + ". Bottom query items: " + rightColumns.Length);
}
 
SynchronizedTable<string, TypedList<ColumnMetadata>> shortNames = new SynchronizedTable<string, TypedList<ColumnMetadata>>(); 
int index=0;
 
while(index < leftColumns.Length) {
ColumnMetadata lc = leftColumns[index];
ColumnMetadata rc = rightColumns[index];
 
ColumnMetadata temp = lc;
 
// The output column takes the bottom width when the bottom is wider, or when the bottom width is
// negative, which seems to mean unbounded. For example, top 10 and bottom 50 gives 50, and top 10
// and bottom -1 gives -1. A negative top width is kept as it is.
if (lc.GetMaxLength() >= 0 && (lc.GetMaxLength() < rc.GetMaxLength() || rc.GetMaxLength() < 0))
{
int width = rc.GetMaxLength();
temp = new ExtendedDescriptor(temp.GetOrdinal(), temp.GetName(), temp.GetQualifier(), temp.GetSchemaName(), temp.GetCatalogName(), temp.GetDisplayName(), temp.GetTableName(), temp.GetPrecision(), 0, width, temp.GetFieldSize(), temp.GetStoreIndex(), temp.IsAutoIncrement(), temp.IsReadOnly(), temp.IsNullable(), temp.IsUnique(), temp.IsIndexed(), temp.IsHidden(),temp.IsComputed(), temp.GetStoreTypeName(), temp.GetCollationName(), NameValueHelper.FlattenDescriptor(temp));
}
 
string lname = temp.GetDisplayName();
string cdot = temp.GetTableName(); // cname without table name
 
if (IdentifierComparer.IsNullOrEmpty(cdot)) //The column doesn't belong to any table (subselect)
{
cdot = lname;
}
 
 
// Keys are lowercased so the later lookups do not depend on case.
cdot=cdot.ToLower(); //do case insensitive
lname = lname.ToLower();
 
// Columns are filed under their table name, or under their display name when they have no table.
// Identical name and table pairs are stored once.
addColumn(columnMap, cdot, temp,true);
// The display name is collected separately and added later only when it doesn't clash with a table
// key, so table keys take precedence.
if(!IdentifierComparer.NamesEqual(lname, cdot)) //re-insert cname without table name to the hashmap
{ 
addColumn(shortNames, lname, temp, false);
} 
 
index++;
}
 
//Reinsert the remaining unique columns. Having all combined columns in the hashmap
//lets them be looked up by either name.
using (IEnumerator<string> iter = shortNames.GetKeyCollection().GetEnumerator())
{
while (iter.MoveNext()) 
{  
string key = iter.Current;
// A short name that already exists as a table key is skipped, so it never replaces that key's
// list.
if(!columnMap.ContainsKey(key))
{ 
columnMap.Swap(key, shortNames.GetItem(key));
}
}
}
}
 
private void addColumn(SynchronizedTable<string, TypedList<ColumnMetadata>> hmap, string fullCName, ColumnMetadata col, bool fullname)
{
TypedList<ColumnMetadata> vector;
 
if (hmap.ContainsKey(fullCName))
{ 
// For short names only the first column seen is kept, and later duplicates are ignored.
if (!fullname) 
{
return;
}
vector = hmap.GetItem(fullCName);
//Avoid identical columns (same name, table) from both tables.
Cursor2<ColumnMetadata> iter = vector.CreateEnumerator();
try
{
while (iter.MoveNext())
{
ColumnMetadata temp = iter.Current;
if (IdentifierComparer.NamesEqual(temp.GetDisplayName(), col.GetDisplayName()) && IdentifierComparer.NamesEqual(temp.GetTableName(), col.GetTableName()))
{ //identical columns from left and right tables.
return;//Columns of same name and table will have only one occurrence.
}
}
}
finally
{
if (iter != null)
{
((IDisposable)iter).Dispose();
}
}
} else {
vector=new TypedList<ColumnMetadata>();
hmap.Swap(fullCName, vector);
}
vector.Add(col);
}

///<summary>Register the combined column names for the query field.</summary>

protected override void RegisterColumnAliases(QueryField fn, ExecutionContext executionContext, ColumnMetadata[] columns)
{
TypedList<QueryField> newtg=new TypedList<QueryField>();
newtg.Add(fn);
executionContext.o(false, false, newtg,columnMap, columns, 0);
}

///<summary>Move the bottom reader to the beginning and mark it as started.</summary>

private void bottomQueryNext()
{
// NoPosition rewinds to before the first row, so the next MoveNext reads row one.
rightReader.Rewind(ResultSetCursor2.NoPosition);  //Move to BOF
bottomStarted = true;
}

protected override void CloseState(DbConnection2 reader)
{
base.CloseState(reader);

// When the bottom query was deferred it has not run yet, so there is nothing to rewind.
if (!bottomDeferred)
bottomQueryNext();

// Clearing the seen set lets a re-run emit rows that were already returned.
if (seenRows != null)
{
seenRows.Clear();
}
}

///<summary>Retrieve the next record from top query, then from bottom query.</summary>

private IRowVisitor NextCombinedRow(DbConnection2 reader, IRowVisitor strN)
{
IRowVisitor rtn = base.FetchNext(reader, strN); //Get record from local table.

if (rtn != null)
{
return rtn;
}
// Once the top reader is exhausted, the bottom reader must be positioned before it is read. If it
// was neither positioned nor deferred, the union is finished.
if (!bottomStarted) //Bottom reader has not been positioned yet.
{
if (!bottomDeferred) //Bottom query was not deferred.
{
return null;
}
// The deferred bottom query only had its schema fetched in OpenState, so it runs now with the
// context's real schema flags and then rewinds to before the first row.
int iSchemaOnly = context.co().eI();
if (rightReader != null)
{
rightReader.Dispose();
rightReader = null;
}
rightReader = ExecuteQuery(rightQuery, context, currentRow, iSchemaOnly, "bottom"); //Execute the deferred bottom query.
bottomQueryNext();
bottomDeferred = false;
}
if (!rightReader.MoveNext())
{
// The flag is cleared so a later call returns null again unless CloseState or the deferred path
// repositions the reader.
bottomStarted = false; //Reset bottom reader flag.
return null; //No more rows.
}

int iColSize = rightReader.GetColumnCount();
int i = 0;  //Get columns from bottom reader.

while (i < iColSize)
{
// Each bottom value is wrapped with the top column's precision, so the row matches the metadata
// that ResolveColumns returned.
strN.bb(new ValueNode(ConvertBottomValue(i, rightReader.GetValue(i)), leftColumns[i].GetPrecision(), IsPushdownEnabled())); //The arg type should match the metadata type in OpenState
i++;
}

return strN;
}
///<summary>Overriden to perform distinct process for UNION query</summary>

protected override IRowVisitor FetchNext(DbConnection2 reader, IRowVisitor strN)
{
IRowVisitor next;
int key;
IRowVisitor rtn;
do {
// The row holder is cleared on each pass because duplicate rows loop back and refill the same
// holder.
strN.Clear(); //Reuse space, as the data returned byt base.FetchNext() will not be stored in temp table.
next = NextCombinedRow(reader, strN);

// A null seenRows means UNION ALL, so every row passes. A null row ends the scan for both kinds of
// union.
if (next == null || seenRows == null)
{
rtn = next;
return rtn;
}
// Distinct rows are tracked by hash code alone, so two different rows with equal hashes count as
// duplicates and the later one is dropped.
key = RowHash(next);
} while (seenRows.Contains(key));

seenRows.Add(key);

rtn = next;
return rtn;
}

/* Return the same value for left and bottom column, if metadata type for both columns are the same.
 * Otherwise return the value of bottom column after passing it through the converter with the top column type. */

private object ConvertBottomValue(int col, object bottomCol)
{
object rtn;
if (leftColumns[col].GetPrecision() == rightColumns[col].GetPrecision())
{
rtn = bottomCol;
}
else
{
// Types differ, so the bottom value is formatted and then re-read with the top column's type
// and store index, matching the top column metadata that rows from both sides go out under.
rtn = converter.ConvertValue(converter.FormatValue(bottomCol), leftColumns[col].GetPrecision(), leftColumns[col].GetStoreIndex());   
}

return rtn;
}
///<summary>Calculate hashcode for the row.</summary>

private int RowHash(IRowVisitor strN)
{
int rtn = strN.GetHashCode();
return rtn;
}


protected override void ApplyOptions(DbConnection2 reader, IStateSink fos)
{
reader.ApplyOptions(fos);
if (rightReader != null)
rightReader.ApplyOptions(fos);
}

}
internal class UnionPlanBuilder : QueryBinder
{
private ColumnBase starColumn = null;
internal UnionPlanBuilder(ComparerSource comparer, ExecModelBase model, IQueryNode query, ExpressionBase2<ComparerSource> parent) : base(comparer, model, query, parent)
{
}
protected override void ExpandSources(ColumnList<ColumnBase> sources, TypedList<QueryField> fields)
{
WrappedQuery ftmTemp = (WrappedQuery) GetScope();
ColumnList<ColumnBase> leftColumns = ftmTemp.GetInnerQuery().GetTableSources();
ColumnList<ColumnBase> rightColumns = ftmTemp.GetRightQuery().GetTableSources();
 
// A column count check is possible only when both sides expose their table sources. Otherwise it
// is left for run time in MergeColumns.
if (leftColumns != null && rightColumns != null && leftColumns.C() != rightColumns.C())
{
throw new Exception("Queries combined using a UNION operator must have an equal number of expressions in their target lists");
}

//Create temporary header and trailer.
QueryField ji = fields.GetAt( 0);
ColumnBase temp = new ColumnProjection(ji);
// The projection is built from a copy of the first field, so expanding it leaves the input
// untouched. GetSourceRows reuses the same one.
starColumn = temp; //Store for appending, the input should not be affected.
ColumnRef2 dbf = new QueryBinder.PlaceholderExpression(0, temp.h(), ji);
 
TypedList<Record> s = ExpandOrderBy((IRelation)dbf,null, null, false, fields);
 
Cursor2<Record> iter = s.CreateEnumerator();
try
{
while (iter.MoveNext())
{
Record item = iter.Current;
BindSelectItem(item, fields);
}
}
finally
{
if (iter != null)
{
((IDisposable)iter).Dispose();
}
}
}

 
protected override QueryField CreateRootNode(IQueryNode query)
{
QueryField btemp = base.CreateRootNode(query);
// A union with no root on the left side falls back to the right query's primary field.
if (btemp == null)
{
btemp = ((WrappedQuery) query).GetRightQuery().GetPrimaryField();
}
QueryField rtg = btemp;
return rtg;
}

protected override ColumnList<ExpressionBase> GetSourceTables(IQueryNode query)
{
ColumnList<ExpressionBase> rtn = null;
return rtn;
}

protected override ColumnList<OrderItem> GetSourceSchemas(IQueryNode query)
{
ColumnList<OrderItem> rtn = ((WrappedQuery) query).GetSelectItems();
return rtn;
}

protected override void BindFromClause(IQueryNode query, TypedList<QueryField> fields)
{
}
 
protected override ColumnList<ColumnBase> GetSourceRows(IQueryNode query)
{
ColumnList<ColumnBase> fT = new ColumnList<ColumnBase>();
if (starColumn == null)
{
starColumn = new ColumnProjection();
}

fT.Add(starColumn);
return fT;
}

protected override QueryField WrapRootColumn(IQueryNode query, QueryField c)
{
QueryField btemp = c;
return btemp;
}

protected override void ExpandStarColumns(TypedList<QueryField> fields)
{
}

protected override void ApplyLimitClause(IQueryNode query, ExecutionContext executionContext)
{
WrappedQuery ftmTemp = (WrappedQuery)  query;
executionContext.wy(ftmTemp.Y());
executionContext.wV(ftmTemp.C());
}
}
/*Unpivot the given columns into name and value rows*/
internal sealed class UnpivotIterator
: PivotBase
{
private TypedList<string> valueNames; //Names of the unpivoted columns
private TypedList<string> identifiers; //Identifier
private int maxValueLength = 0;
public UnpivotIterator(RoutineReference attr, IRelation fullname,TypedList<QueryField>fwt) : base(attr.n(), fullname)
{
ParseArguments(attr);
}

private void ParseArguments(RoutineReference attr)
{
valueNames = new TypedList<string>(); //Names of the unpivoted columns
 
identifiers = new TypedList<string>(); //Identifier
 
ExpressionBase temp;
string temps;
ItemSequence<ExpressionBase> iter = attr.GetArguments().n();
 
try
{
while (iter.MoveNext())
{
temp = iter.Current;
// The first two arguments name the output name and value columns. Every later argument is an
// unpivoted column.
if (identifiers.CountItems() < 2) //Identifier name and value
{
identifiers.Add(((ColumnBase)temp).h());
}
else
{
temps = ((ColumnBase)temp).h();
// The longest unpivoted column name sets the width of the value column.
if (temps.Length > maxValueLength)
{
maxValueLength = temps.Length;
}
valueNames.Add(temps);
}
}
}
finally
{
if (iter != null)
{
((IDisposable)iter).Dispose();
}
}
}
///<summary>Pass on the column unless it is the name or value column.</summary>

public override void FilterRow(ColumnRef2 ldf, ColumnRef2 strFQCName)
{
//If the strFQCName is name or value column,return. They cannot be qualified with an index name.
if (strFQCName != null && (IdentifierComparer.NamesEqual(strFQCName.GetName(),identifiers.GetAt(0)) || IdentifierComparer.NamesEqual(strFQCName.GetName(), identifiers.GetAt(1))))
{
return;
}
base.FilterRow(ldf, strFQCName);
}

protected override void InitializeRows(ExecutionContext executionContext)
{
}
 
///<summary>Initialize and retrieve the metadata for this fake table.</summary>

protected override ColumnMetadata[] BuildUnpivotColumns()
{
IRelation[] relations = q();
if (relations == null || relations.Length == 0)
{
throw new Exception("Unpivot columns should be specified.");
}

ColumnMetadata[] columns = null; //The two columns will be Name and Value.
int columnType=int.MaxValue;

foreach (IRelation relation in relations)
{
int i=0;
foreach (IRelation column in relation.GetChildArray())
{
ColumnMetadata lc = column.CreateColumnInfo(column.GetValueIndex(), i);
 
// Metadata comes from the first child column. Every later column must have the same type code, or
// the unpivot fails.
if (columns==null) //start bounding at first column name.
{ 
columnType=lc.GetPrecision();
columns=new ColumnMetadata[2];

columns[0] = new ExtendedDescriptor(Ds(), lc.GetName(), lc.GetQualifier(), DA(), DA(),identifiers.GetAt(  0), identifiers.GetAt(  0), lc.GetPrecision(), lc.GetScale(), lc.GetMaxLength(), lc.GetFieldSize(), lc.GetStoreIndex(), lc.IsAutoIncrement(), lc.IsReadOnly(), lc.IsNullable(), lc.IsUnique(), lc.IsIndexed(), lc.IsHidden(), lc.IsComputed(), null, null, null); //Field Name.
// This is a fixed descriptor with type code 16, sized to the longest column name.
columns[1] = new ExtendedDescriptor(Ds(), "", "", DA(), DA(), identifiers.GetAt(1), identifiers.GetAt(1), 16, 0, maxValueLength, 0, 0, false, false, false, true, true, false, false, null, null, null); // Field Value.

}
else //Validate that all the columns are comparable which have one single field name.
{
if (lc.GetPrecision() != columnType)
{
throw new Exception("Incomparable type of unpivot columns.");
}
}
i++;  
}

} //Return schema

ColumnMetadata[] rtn = columns;
return rtn;
}

///<summary>Create a reader which has metadata provided at BuildUnpivotColumns</summary>

protected override DbConnection2 CreateRowSet(IRowVisitor persistable)
{
DbConnection2 rtn = new ColumnRowSet(valueNames, base.t(persistable), n());
return rtn;
}
protected override IValue ReadCell(DbConnection2 reader, int iColIdx)
{
IValue rtn = (IValue) reader.GetValue(iColIdx);
return rtn;
}

}

/* Internal class to hold the data. */
internal sealed class ColumnRowSet : DbConnection2
{
private TypedList<string> names;
private TypedList<IValue> values;
private ColumnMetadata[] columns;
private int position = -1;  //which record being accessed.

public ColumnRowSet(TypedList<string> names,TypedList<IValue> values,ColumnMetadata[] columns)
{
this.names=names;
this.values=values;
this.columns=columns;
}
public bool CanSeek()
{
bool rtn = false;
return rtn;
}
public bool MoveNext()
{
bool rtn;
// The position stays on the last row after the end, and it doesn't move past it.
if (position + 1 >= values.CountItems())
{
rtn = false;
}
else
{
position++;
rtn = true;
}
return rtn;
}
public bool Rewind(int toBOF)
{
bool rtn;
if (toBOF == -1)
{
position = -1;
rtn = true;
}
else
{
rtn = false;
}
return rtn;
}
public void Dispose()
{
names = null;
values = null;
}

public ColumnMetadata[] GetColumns()
{
ColumnMetadata[] rtn = columns;
return rtn;
}

public object GetValue(int iOrd)
{
object rtn;
if (position < 0 || position >= values.CountItems())
{
rtn = null;
}
else
{
// Ordinal 0 returns the stored value. Any other ordinal returns the column name as a type 16 node.
rtn = iOrd == 0 ? values.GetAt(position) : new ValueNode(names.GetAt(position), 16, false);
}
return rtn;
}
public object GetValueAt(int iOrd, int iOffset)
{
object rtn = GetValue(iOrd);
return rtn;
}
public int GetColumnCount()
{
int rtn = this.columns.Length;
return rtn;
}
public int GetFieldOffset()
{
int rtn = 0;
return rtn;
}

public void ApplyOptions(IStateSink fos)
{
}
}
internal class IdentifierComparer
{
//Case-insensitive comparison.
public static int CompareIgnoreCase(string strRight, string strLeft)
{
// Both methods compare the same way, ignoring case with the current culture. A null name sorts
// before any other string.
int rtn = string.Compare(strRight, strLeft, true);
return rtn;
}
public static int CompareNamesInvariant(string strRight, string strLeft)
{
int rtn = string.Compare(strRight, strLeft, true);
return rtn;
}
// Convenient equals method .
public static bool NamesEqual(string strRight, string strLeft)
{
bool rtn = CompareIgnoreCase(strRight, strLeft) == 0;
return rtn;
}
// Convenient method to check null and empty.
public static bool IsNullOrEmpty(string str)
{
bool rtn = str == null || (str.Length == 0);
return rtn;
}
}

/*Collect no of records fetched*/
internal class CountingValue
: ValueNode
{
private long count = 0;
public CountingValue(object oVal)
: base(oVal, -99, false)
{  
}
public void Increment()
{
count++;
}
public long GetCount()
{
long rtn = count;
return rtn;
}
}
/*Collect sum and no of records fetched*/
internal sealed class AccumulatorValue : CountingValue
{
private IValue sum;
public AccumulatorValue(object oVal): base(oVal)
{ 
sum = new ValueNode(0m);
}
public IValue GetValue2()
{
IValue rtn = sum;
return rtn;
}
public void SetValue(IValue qJ)
{
sum = qJ;
}
}

/*Collect column values and compute an aggregate over them.*/
 
internal sealed class AggregateAccumulator : CountingValue
{
private TypedList<IValue> values = new TypedList<IValue>();
public AggregateAccumulator()
: base(null)
{
}
public void DefaultValueFor(int iOutType, ComparerSource comparer)
{
// The collected values are reduced to one result, then cleared so the holder can be reused. The
// result is stored through the base class, because this class's override only collects values.
if (values.CountItems() == 0)
{
return;
}
IValue result = new MedianAggregate(comparer).Percentile(values, iOutType);
values.Clear();
base.ReplaceValue(result.GetValue());
}
public override bool IsNull()
{
// The holder counts as null while no values are waiting to be reduced and no result is held.
bool rtn = values.CountItems() == 0 && base.IsNull();
return rtn;
}
public override void ReplaceValue(object oDecimalAdd)
{
// Values are collected here rather than replacing the held value. DefaultValueFor later reduces
// them to a single result.
values.Add((IValue) oDecimalAdd);
}
}

/*
 * This internal class will provide a table like reader for the following query 
 * SELECT * FROM (VALUES (1,2,3),(2,3,4)) FirstTable
 *
 */
internal class ValuesRowSet : DbConnection2
{
private TypedList<object[]> records;
private readonly ColumnList<ExpressionBase> columnNames;
private ColumnMetadata[] columns;
private readonly ValueConverter3 converter;

private int position = -1;  //which record being accessed.

private ValuesRowSet(ColumnList<ExpressionBase> leftColumns, ColumnList<ExpressionBase> virtualValues)
{
converter = new ValueConverter3();
this.columnNames=leftColumns != null ? leftColumns : new ColumnList<ExpressionBase>();
this.BuildRecords(virtualValues);
}

/* Construct virtual table values. */

private void BuildRecords(ColumnList<ExpressionBase> virtualValues)
{
int rows = virtualValues.C();
records = new TypedList<object[]>(rows);

int iRow = 0;
while (iRow < rows)
{
ExpressionBase vValues = virtualValues.t(iRow);
object[] row = null;

if (vValues is ExpressionList)
{
/*(1,2,3)*/
ExpressionList vValueRow = (ExpressionList) vValues;
ExpressionBase[] vLiterals = vValueRow.GetItems();
 
row = new object[vLiterals.Length];
 
// The first row decides the column count, the names and the types. Later rows are converted to
// those types.
if (iRow == 0)
{
columns = new ColumnMetadata[vLiterals.Length]; //Number of columns same for each derived table.
}

int iCol = 0;
while (iCol < vLiterals.Length)
{
 
if (iRow==0)
{
int typeCode = vLiterals[iCol].EvaluateNull().X();
string fsName = "Column" + iCol;

// Columns past the given name list fall back to "Column" plus their index, for example "Column2".
if (iCol < columnNames.C())
{ 
fsName = (((ResultColumn)columnNames.t(iCol)).h()); //Use the left table column name.
}

columns[iCol] = ExtendedDescriptor.FromDescriptor(iCol, null, null, fsName, fsName, new ColumnMetadata(fsName,typeCode,iCol)); //For derived tables there is not table name or override name or metakey value.
}

object literal = vLiterals[iCol].EvaluateNull().O();
try {
// If conversion fails, the cell stays null and the row is still kept.
row[iCol] = converter.ConvertTo(literal, columns[iCol].GetPrecision(), columns[iCol].GetStoreIndex(), "");
} catch (Exception) {
//Leave the value empty when it cannot be converted.
}
        
iCol++;
}
}
else //Values(1) Scalar value.
{
// A null row expression adds a null row to the records. GetValue would then fail on that row.
if (vValues != null)
{
if (iRow ==0)
{
string fsName = "Column0";
if (columnNames.C() > 0)
{ 
fsName = (((ResultColumn)columnNames.t(0)).h()); //Use the left table column name 
} 

columns=new ColumnMetadata[]{ExtendedDescriptor.FromDescriptor(0, null, null, fsName, fsName, new ColumnMetadata(fsName,vValues.EvaluateNull().X(),0))};
}
row=new object[1];
object literal= vValues.EvaluateNull().O();

try{
row[0] = converter.ConvertTo(literal, columns[0].GetPrecision(), columns[0].GetStoreIndex(), "");
} catch (Exception) {
//Leave the value empty when it cannot be converted.
}
 

}
}
 
records.Add(row); //Either scalar or list.
 
iRow++;
}
}
 
public static bool IsValuesQuery(QueryField source)
{
bool rtn = source.HasGroupSpec() && (IdentifierComparer.NamesEqual(source.GetColumnName(), "VALUES_DERIVED_TABLE"));
return rtn;
}
 
public static DbConnection2 Create(Ftp ftpVar)
{
DbConnection2 rtn = new ValuesRowSet(ftpVar.GetOrderFields(), ftpVar.GetGroupFields());
return rtn;
}
 

#region Reader Members

public bool CanSeek()
{
bool rtn = false;
return rtn;
}

public bool MoveNext()
{
// The position keeps growing past the end. Only Rewind resets it.
position++;
bool rtn = position < records.CountItems();
return rtn;
}
public bool Rewind(int toBOF)
{
bool rtn;
if (toBOF == -1)
{
position = -1; 
rtn= true;
}
else
{
rtn= false;
}
return rtn;
}
public void Dispose()
{   
}

public ColumnMetadata[] GetColumns()
{
ColumnMetadata[] rtn = columns;
return rtn;
}

public object GetValue(int i)
{
// An index out of range gives null, but the position itself is not checked, so a call before
// MoveNext fails.
object rtn = i >= 0 && i < GetColumnCount() ? records.GetAt(position)[i]  : null;
return rtn;
}
 
public object GetValueAt(int iOrd, int iOffset)
{
object rtn = iOrd >= 0 && iOrd < GetColumnCount() ? records.GetAt(position)[iOrd] : null;
return rtn;
}
public int GetColumnCount()
{
int rtn = columns.Length;
return rtn;
}
public int GetFieldOffset()
{
int rtn = -1;
return rtn;
}

public void ApplyOptions(IStateSink fos)
{
}

#endregion 

}

}
