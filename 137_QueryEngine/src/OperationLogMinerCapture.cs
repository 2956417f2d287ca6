/*
 * Builds a LogMiner contents query that returns only the latest change for each primary key of one
 * table. Each row carries an active flag, the commit time in UTC and, when includeOperation is
 * set, an operation letter. GetChanges passes the base reader to a FlashbackCursor together with
 * that flag.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using sysdata = System.Data;
namespace QueryEngine{
internal sealed class OperationLogMinerCapture: LogMinerCdcBase {
private  bool includeOperation;
public OperationLogMinerCapture(OracleDataProvider a, bool b): base(a){
includeOperation = b;
}
override public DataReader GetChanges(IResultCursor a, ExecutionContext b){
MappedRowReader d = (MappedRowReader) base.GetChanges(a, b);
DataReader e = new FlashbackCursor(d, includeOperation);
return e;
}
/// <summary>
/// a is the schema, b the table, c the selected columns, d the primary keys and e the metadata.
/// subQuery1 lists each mined DELETE, INSERT or UPDATE after the bound SCN, reading columns from
/// UNDO_VALUE for deletes and REDO_VALUE otherwise, so deleted rows keep their old values.
/// subQuery2 numbers each key's changes newest first by SCN and SEQUENCE#, and the right join keeps
/// row 1. With key 7 updated at SCN 100 and deleted at SCN 120, only SCN 120 remains, with active
/// 0.
/// </summary>
public override string BuildContentsQuery(string a, string b, NodeList<Expression> c, ColumnRef[] d, IColumnInfo[] e){
string f = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
// Quotes are doubled because schema and table go inside quoted literals in the filter and in the
// MINE_VALUE paths.
a = a == null ? null : a.Replace("'", "''");
b = b == null ? null : b.Replace("'", "''");
SqlBuilder g = new SqlBuilder();
g.Append("SELECT ").Append(ScnColumn).Append(", ");
int h = 0;
while (h<c.GetCount()){
g.Append(c.GetAt(h).GetName());
bool i = h == c.GetCount() - 1;
if (!i){
g.Append(", ");}
h++;
}
g.Append(" ,").Append("_cdatasync_active").Append(", ");
g.Append("_cdatasync_start");
bool j = !includeOperation;
if (!j){
g.Append(" ,").Append("_cdatasync_operation");}
g.Append(" FROM (");
g.Append("SELECT ").Append(ScnColumn);
g.Append(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
g.Append("_cdatasync_active").Append(", ");
j = !includeOperation;
if (!j){
g.Append("CASE OPERATION WHEN 'DELETE' THEN 'D' WHEN 'INSERT' THEN 'I' WHEN 'UPDATE' THEN 'U' END AS ").Append("_cdatasync_operation").Append(", ");}
g.Append("SEQUENCE#, ");
// The commit time is formatted as text and converted to a UTC timestamp for _cdatasync_start.
g.Append("TO_UTC_TIMESTAMP_TZ(TO_CHAR(COMMIT_TIMESTAMP,'yyyy-mm-dd\"T\"HH24:MI:SS')) AS _cdatasync_start").Append(", ");
int k = 0;
while (k<c.GetCount()){
string l = c.GetAt(k).GetName();
IColumnInfo m = FindColumn(e, l);
// Columns with metadata type 5 or 6 are wrapped in TO_TIMESTAMP with the given format; other
// types, and columns without metadata, use the mined value as it is.
j = m==null||m.GetDataType()!=6&&!(m.GetDataType()==5);
if (!j){
g.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
// The mined path is SCHEMA.TABLE.COLUMN with schema and table upper-cased and the column name as
// written.
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(l).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(l).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("END AS ").Append(c.GetAt(k).GetName());} else
{g.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(l).Append("') ");
g.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(l).Append("') ");
g.Append("END AS ").Append(c.GetAt(k).GetName());}
j = k == c.GetCount() - 1;
if (!j){
g.Append(", ");}
k++;
}
g.Append(StringUtil.FormatArray(f, new string[]{a, b}));
g.Append(") subQuery1 RIGHT JOIN (");
g.Append("SELECT ").Append(ScnColumn).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
g.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
g.Append("ROW_NUMBER() OVER(PARTITION BY ");
int q = 0;
while(q<d.Length){
g.Append(d[q].GetColumnName());
bool i = q == d.Length - 1;
if (!i){
g.Append(",");}
q++;
}
g.Append(" ORDER BY ").Append(ScnColumn).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");
g.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
int n = 0;
while(n<d.Length){
// Key names are upper-cased for the metadata lookup and the mined path, while the alias keeps the
// spelling that PARTITION BY uses.
string o = d[n].GetColumnName().ToUpper();
IColumnInfo p = FindColumn(e, o);
j = p==null||p.GetDataType()!=6&&!(p.GetDataType()==5);
if (!j){
g.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(o).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(o).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("END AS ").Append(d[n].GetColumnName());} else
{g.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(o).Append("') ");
g.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a.ToUpper()).Append(".").Append(b.ToUpper()).Append(".").Append(o).Append("') ");
g.Append("END AS ").Append(d[n].GetColumnName());}
j = n == d.Length - 1;
if (!j){
g.Append(", ");}
n++;
}
g.Append(StringUtil.FormatArray(f, new string[]{a, b}));
g.Append(")) WHERE _INDEX = 1");
g.Append(") subQuery2 ON subQuery1.").Append(ScnColumn).Append("  = subQuery2.LAST_SCN");
g.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
string s = g.ToString();
return s;
}
}
}
