/*
 * Wraps another reader, forwards each call to it, and while rows are read records the largest
 * value seen in one column. The constructor picks the first column whose base column name or
 * native type name matches options.bep, then replaces the default type code 6 with that column's
 * GetColumnSize() result. Each successful ReadNext fetches that column's value with the type code
 * and passes it to Track, which keeps the maximum in extremeValue for GetExtremeValue to return.
 */
using System;

using QueryRewriting;
using QueryRewriting.jft;

namespace QueryRewriting {
internal class MinMaxReader : DataReaderWrapper {
private BulkOptions options;
private DataReaderWrapper inner;
private ColumnDescriptor[] columns;
private Object extremeValue;

/// <summary>
/// Stays -1 when no column matches, and ReadNext then tracks nothing.
/// </summary>
private int trackedColumn = -1;
private int trackedType = 6;

public MinMaxReader(DataReaderWrapper reader, BulkOptions options) {
this.inner = reader;
this.options = options;

// FindTrackedColumn must run first because ResolveTrackedType reads trackedColumn.
this.FindTrackedColumn();
this.ResolveTrackedType();
}

public bool HasRows() {
return inner.pT();
}

public bool ReadNext() {
bool hasRow = inner.pV();

if (trackedColumn > -1 && hasRow) {
Object result = inner.de(trackedColumn, this.trackedType);
this.Track(result);
}
return hasRow;
}

public bool IsNullAt(int a) {
return inner.lp(a);
}

public void Reset() {
inner.pK();
}

public ColumnDescriptor[] GetColumns()
{
if (columns == null) {
columns = inner.pd();
}
return columns;
}

public Object GetValue(int a)
{
return inner.ln(a);
}

public Object GetValueAt(int a, int type)
{
return inner.de(a, type);
}

public int GetFieldCount()
{
return inner.pO();
}

public int GetDepth()
{
return inner.pU();
}

public void BindState(IHashSink sink)
{
inner.lg(sink);
}

public Object GetExtremeValue()
{
return extremeValue;
}

private void ResolveTrackedType() {
if (trackedColumn > -1) {
this.trackedType = inner.pd()[trackedColumn].GetColumnSize();
}
}

private void FindTrackedColumn() {
ColumnDescriptor[] fields = inner.pd();
// Within each column the base name is tested before the native type name, and the loop stops at
// the first match.
for (int i = 0 ; i < fields.Length ; i++) {
if (fields[i].GetBaseColumnName() != null
&& StringUtil.nk(this.options.bep, fields[i].GetBaseColumnName())) {
trackedColumn = i;
break;
}
if (StringUtil.nk(this.options.bep, fields[i].GetNativeTypeName())) {
trackedColumn = i;
break;
}
}
}

private void Track(Object val) {
// The first non-null value becomes extremeValue, and a later value replaces it only when it
// compares greater. Type 5 values are converted to EpochValue before comparing.
if (val == null) return;
if (this.trackedType == 5) {
DateTimeParameterValue dateValue = (DateTimeParameterValue)val;
val = EpochValue.x(dateValue.sf());
} else if (val is DateTime) {
val = new DateTimeParameterValue((DateTime)val);
}

if (extremeValue == null) {
extremeValue = val;
} else if (this.trackedType == 6) {
if (((DateTimeParameterValue)val).NK((DateTimeParameterValue)extremeValue) > 0) {
extremeValue = val;
}
} else if (this.trackedType == 5) {
if (((EpochValue)val).F((EpochValue)extremeValue) > 0) {
extremeValue = val;
}
} else if (this.trackedType == 12) {
if (((long)val) > ((long)extremeValue)) extremeValue = val;
} else if (this.trackedType == 11) {
if (((Int32)val) > ((Int32)extremeValue)) extremeValue = val;
} else if (this.trackedType == 16) {
string current = (String)val;
string s = (String)extremeValue;
// Hex strings are compared as text only when both are the same length, so "0x0B" replaces "0x0A",
// but "0x100" never replaces "0x0A". Numeric strings are compared as Int64. A value whose format
// differs from the stored one never replaces it.
if (current.StartsWith("0x") && s.StartsWith("0x")) {
if (current.Length == s.Length && current.CompareTo(s) > 0) {
extremeValue = val;
}
} else if (StringUtil.AM(current) && StringUtil.AM(s)) {
if (StringUtil.nD(current, Int64.MinValue) > StringUtil.nD(s, Int64.MinValue)) {
extremeValue = val;
}
}
}
}
}
}
