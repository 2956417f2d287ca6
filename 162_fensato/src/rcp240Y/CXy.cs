/*
 * Immutable carrier built by COK.E. It holds the row-scan depth, four flattening switches, the
 * flattened array column names and their index format.
 */
namespace rcp240Y {
// This class is the Cassandra specific properties, e.g. RowScanDepth, etc.
internal sealed class CXy {
private readonly int rowScanDepth;
private readonly bool flattenObjects;
private readonly bool flattenOption2;
private readonly bool flattenOption3;
private readonly bool flattenOption4;
private readonly string[] flattenedArrayColumns;
private readonly Csl indexFormat;
public CXy(int rowScanDepth, bool flattenObjects, bool flattenOption2, bool flattenOption3, bool flattenOption4, string[] flattenedArrayColumns, Csl indexFormat) : base() {
this.rowScanDepth = rowScanDepth;
this.flattenObjects = flattenObjects;
this.flattenOption2 = flattenOption2;
this.flattenOption3 = flattenOption3;
this.flattenOption4 = flattenOption4;
this.flattenedArrayColumns = flattenedArrayColumns;
this.indexFormat = indexFormat;
}
public bool q() {
return this.flattenObjects;
}
public bool I() {
return this.flattenOption2;
}
public bool X() {
return this.flattenOption3;
}
public bool G() {
return this.flattenOption4;
}
/// <summary>
/// Returns the stored array itself, so a caller's changes to it are seen here.
/// </summary>
public string[] a() {
string[] columns;
columns = this.flattenedArrayColumns;
return columns;
}
/// <summary>
/// True when any flattening switch is on or at least one array column is named; a null or empty
/// list counts as none.
/// </summary>
public bool j() {
return this.q()||this.I()||this.X()||this.G()||(this.a() != null &&
this.a().Length> 0);
}
public Csl d() {
return this.indexFormat;
}
}
}
