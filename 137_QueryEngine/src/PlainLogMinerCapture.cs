/*
 * Builds a LogMiner contents query that keeps the latest mined change for each primary key and
 * marks deletes in a "_cdatasync_deleted" column. There is no GetChanges override, so results come
 * through the base MappedRowReader, which gives that flag column its own type.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using sysdata = System.Data;
namespace QueryEngine{
internal class PlainLogMinerCapture: LogMinerCdcBase {
public PlainLogMinerCapture(OracleDataProvider a): base(a){
}
/// <summary>
/// The outer select lists SCN, the delete flag (1 for DELETE, 0 otherwise) and the chosen columns,
/// with no commit time or operation letter. Schema and table go into the MINE_VALUE paths in their
/// given case after quotes are doubled. With key 3 inserted at SCN 50 and updated at SCN 80, only
/// the SCN 80 row, flagged 0, is returned.
/// </summary>
public override string BuildContentsQuery(string a, string b, NodeList<Expression> c, ColumnRef[] d, IColumnInfo[] e){
string f = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
a = a == null ? null : a.Replace("'", "''");
b = b == null ? null : b.Replace("'", "''");
SqlBuilder g = new SqlBuilder();
g.Append("SELECT ").Append(ScnColumn).Append(", ");
g.Append("_cdatasync_deleted").Append(", ");
int h = 0;
while (h<c.GetCount()){
g.Append(c.GetAt(h).GetName());
bool i = h == c.GetCount() - 1;
if (!i){
g.Append(", ");}
h++;
}
g.Append(" FROM (");
g.Append("SELECT ").Append(ScnColumn);
g.Append(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
g.Append("_cdatasync_deleted").Append(", ");
g.Append("SEQUENCE#, ");
int j = 0;
while (j<c.GetCount()){
string k = c.GetAt(j).GetName();
IColumnInfo l = FindColumn(e, k);
// Metadata types 5 and 6 get TO_TIMESTAMP with the given format; other columns, and those not
// found in e, take the mined value unchanged.
bool i = l==null||l.GetDataType()!=6&&!(l.GetDataType()==5);
if (!i){
g.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(k).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(k).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("END AS ").Append(c.GetAt(j).GetName());} else
{g.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(k).Append("') ");
g.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(k).Append("') ");
g.Append("END AS ").Append(c.GetAt(j).GetName());}
i = j == c.GetCount() - 1;
if (!i){
g.Append(", ");}
j++;
}
// The filter limits rows to this owner and segment, the three DML operations, and SCNs above the
// bound parameter.
g.Append(StringUtil.FormatArray(f, new string[]{a, b}));
g.Append(") subQuery1 RIGHT JOIN (");
g.Append("SELECT ").Append(ScnColumn).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
g.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
g.Append("ROW_NUMBER() OVER(PARTITION BY ");
int p = 0;
while(p<d.Length){
g.Append(d[p].GetColumnName());
bool i = p == d.Length - 1;
if (!i){
g.Append(",");}
p++;
}
g.Append(" ORDER BY ").Append(ScnColumn).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");
g.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
int q = 0;
while(q<d.Length){
string n = d[q].GetColumnName();
IColumnInfo o = FindColumn(e, n);
bool i = o==null||o.GetDataType()!=6&&!(o.GetDataType()==5);
if (!i){
g.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(d[q].GetColumnName()).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(d[q].GetColumnName()).Append("') ");
g.Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
g.Append("END AS ").Append(d[q].GetColumnName());} else
{g.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(d[q].GetColumnName()).Append("') ");
g.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
g.Append("'").Append(a).Append(".").Append(b).Append(".").Append(d[q].GetColumnName()).Append("') ");
g.Append("END AS ").Append(d[q].GetColumnName());}
i = q == d.Length - 1;
if (!i){
g.Append(", ");}
q++;
}
g.Append(StringUtil.FormatArray(f, new string[]{a, b}));
// The newest change per key is numbered 1, and the right join on SCN and SEQUENCE# keeps only the
// subQuery1 rows that match it.
g.Append(")) WHERE _INDEX = 1");
g.Append(") subQuery2 ON subQuery1.").Append(ScnColumn).Append("  = subQuery2.LAST_SCN");
g.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
string r = g.ToString();
return r;
}
}
}
