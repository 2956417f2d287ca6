using System;

namespace rno150J
{
internal sealed class pGe
{
/// <summary>
/// Column set used by pGJ to describe sysdatabases; the other arrays are fixed column sets for the
/// other catalog listings, named by their entries.
/// </summary>
public static ppv[] c;
public static ppv[] cpt;
public static ppv[] Q;
public static ppv[] b;
public static ppv[] O;
public static ppv[] s;
public static ppv[] x;
public static ppv[] cpu;
public static ppv[] u;
public static ppv[] R;
public static ppv[] N;

/// <summary>
/// Fills every array once, through h. Array order is the column order a "*" select returns. Each
/// entry passes precision and scale 0, flagA true and flagB false; only the name, type code, length
/// and nullable flag differ between entries.
/// </summary>
static pGe()
{
ppv[] temp9 = new ppv[12];
temp9 [0] = h("name",231,128,0,0,false,true,false);
temp9 [1] = h("dbid",38,2,0,0,false,true,false);
temp9 [2] = h("sid",165,85,0,0,false,true,false);
temp9 [3] = h("mode",38,2,0,0,false,true,false);
temp9 [4] = h("status",38,4,0,0,false,true,false);
temp9 [5] = h("status2",38,4,0,0,false,true,false);
temp9 [6] = h("crdate",61,0,0,0,false,true,false);
temp9 [7] = h("reserved",111,8,0,0,false,true,false);
temp9 [8] = h("category",38,4,0,0,false,true,false);
temp9 [9] = h("cmptlevel",48,0,0,0,false,true,false);
temp9 [10] = h("filename",231,520,0,0,false,true,false);
temp9 [11] = h("version",38,2,0,0,false,true,false);
c = temp9;
ppv[] temp10 = new ppv[9];
temp10 [0] = h("TABLE_CATALOG",231,256,0,0,true,true,false);
temp10 [1] = h("TABLE_SCHEMA",231,256,0,0,true,true,false);
temp10 [2] = h("TABLE_NAME",231,256,0,0,false,true,false);
temp10 [3] = h("TABLE_TYPE",231,60,0,0,true,true,false);
temp10 [4] = h("TABLE_GUID",36,16,0,0,true,true,false);
temp10 [5] = h("DESCRIPTION",231,2,0,0,true,true,false);
temp10 [6] = h("TABLE_PROPID",38,4,0,0,true,true,false);
temp10 [7] = h("DATE_CREATED",61,0,0,0,false,true,false);
temp10 [8] = h("DATE_MODIFIED",111,8,0,0,true,true,false);
cpt = temp10;
ppv[] temp11 = new ppv[18];
temp11 [0] = h("PK_TABLE_CATALOG",231,256,0,0,true,true,false);
temp11 [1] = h("PK_TABLE_SCHEMA",231,256,0,0,true,true,false);
temp11 [2] = h("PK_TABLE_NAME",231,256,0,0,false,true,false);
temp11 [3] = h("PK_COLUMN_NAME",231,256,0,0,true,true,false);
temp11 [4] = h("PK_COLUMN_GUID",36,16,0,0,true,true,false);
temp11 [5] = h("PK_COLUMN_PROPID",38,4,0,0,true,true,false);
temp11 [6] = h("FK_TABLE_CATALOG",231,256,0,0,true,true,false);
temp11 [7] = h("FK_TABLE_SCHEMA",231,256,0,0,true,true,false);
temp11 [8] = h("FK_TABLE_NAME",231,256,0,0,false,true,false);
temp11 [9] = h("FK_COLUMN_NAME",231,256,0,0,true,true,false);
temp11 [10] = h("FK_COLUMN_GUID",36,16,0,0,true,true,false);
temp11 [11] = h("FK_COLUMN_PROPID",38,4,0,0,true,true,false);
temp11 [12] = h("ORDINAL",38,4,0,0,true,true,false);
temp11 [13] = h("UPDATE_RULE",231,22,0,0,false,true,false);
temp11 [14] = h("DELETE_RULE",231,22,0,0,false,true,false);
temp11 [15] = h("PK_NAME",231,256,0,0,true,true,false);
temp11 [16] = h("FK_NAME",231,256,0,0,true,true,false);
temp11 [17] = h("DEFERRABILITY",38,2,0,0,true,true,false);
Q = temp11;
ppv[] temp12 = new ppv[26];
temp12 [0] = h("TABLE_CATALOG",231,256,0,0,false,true,false);
temp12 [1] = h("TABLE_SCHEMA",231,256,0,0,false,true,false);
temp12 [2] = h("TABLE_NAME",231,256,0,0,false,true,false);
temp12 [3] = h("INDEX_CATALOG",231,256,0,0,false,true,false);
temp12 [4] = h("INDEX_SCHEMA",231,256,0,0,false,true,false);
temp12 [5] = h("INDEX_NAME",231,256,0,0,false,true,false);
temp12 [6] = h("PRIMARY_KEY",104,1,0,0,false,true,false);
temp12 [7] = h("UNIQUE",104,1,0,0,false,true,false);
temp12 [8] = h("CLUSTERED",104,1,0,0,false,true,false);
temp12 [9] = h("TYPE",38,2,0,0,false,true,false);
temp12 [10] = h("FILL_FACTOR",38,4,0,0,false,true,false);
temp12 [11] = h("INITIAL_SIZE",38,4,0,0,false,true,false);
temp12 [12] = h("NULLS",38,4,0,0,false,true,false);
temp12 [13] = h("SORT_BOOKMARKS",104,1,0,0,false,true,false);
temp12 [14] = h("AUTO_UPDATE",104,1,0,0,false,true,false);
temp12 [15] = h("NULL_COLLATION",38,4,0,0,false,true,false);
temp12 [16] = h("ORDINAL_POSITION",38,4,0,0,false,true,false);
temp12 [17] = h("COLUMN_NAME",231,256,0,0,false,true,false);
temp12 [18] = h("COLUMN_GUID",36,16,0,0,false,true,false);
temp12 [19] = h("COLUMN_PROPID",38,4,0,0,false,true,false);
temp12 [20] = h("COLLATION",38,2,0,0,false,true,false);
temp12 [21] = h("CARDINALITY",38,4,0,0,false,true,false);
temp12 [22] = h("PAGES",38,4,0,0,false,true,false);
temp12 [23] = h("FILTER_CONDITION",231,2,0,0,false,true,false);
temp12 [24] = h("INTEGRATED",104,1,0,0,false,true,false);
temp12 [25] = h("STATUS",38,4,0,0,false,true,false);
b = temp12;
ppv[] temp13 = new ppv[2];
temp13 [0] = h("",167,1,0,0,false,true,false);
temp13 [1] = h("",231,256,0,0,false,true,false);
O = temp13;
ppv[] temp14 = new ppv[2];
temp14 [0] = h("CATALOG_NAME",231,256,0,0,false,true,false);
temp14 [1] = h("DESCRIPTION",231,2,0,0,true,true,false);
s = temp14;
ppv[] temp15 = new ppv[15];
temp15 [0] = h("TABLE_CATALOG",231,256,0,0,true,true,false);
temp15 [1] = h("TABLE_SCHEMA",231,256,0,0,true,true,false);
temp15 [2] = h("TABLE_NAME",231,256,0,0,false,true,false);
temp15 [3] = h("TABLE_TYPE",231,60,0,0,true,true,false);
temp15 [4] = h("TABLE_GUID",36,16,0,0,true,true,false);
temp15 [5] = h("BOOKMARKS",104,1,0,0,true,true,false);
temp15 [6] = h("BOOKMARK_TYPE",38,4,0,0,true,true,false);
temp15 [7] = h("BOOKMARK_DATATYPE",38,2,0,0,true,true,false);
temp15 [8] = h("BOOKMARK_MAXIMUM_LENGTH",38,4,0,0,true,true,false);
temp15 [9] = h("BOOKMARK_INFORMATION",38,4,0,0,true,true,false);
temp15 [10] = h("TABLE_VERSION",38,8,0,0,true,true,false);
temp15 [11] = h("CARDINALITY",38,4,0,0,true,true,false);
temp15 [12] = h("DESCRIPTION",231,2,0,0,true,true,false);
temp15 [13] = h("TABLE_PROPID",38,4,0,0,true,true,false);
temp15 [14] = h("TABLE_FLAGS",38,4,0,0,true,true,false);
x = temp15;
ppv[] temp16 = new ppv[18];
temp16 [0] = h("TABLE_CATALOG",231,256,0,0,true,true,false);
temp16 [1] = h("TABLE_SCHEMA",231,256,0,0,true,true,false);
temp16 [2] = h("TABLE_NAME",231,256,0,0,true,true,false);
temp16 [3] = h("STATISTICS_CATALOG",231,256,0,0,true,true,false);
temp16 [4] = h("STATISTICS_SCHEMA",231,256,0,0,true,true,false);
temp16 [5] = h("STATISTICS_NAME",231,256,0,0,true,true,false);
temp16 [6] = h("STATISTICS_TYPE",38,2,0,0,true,true,false);
temp16 [7] = h("COLUMN_NAME",231,256,0,0,true,true,false);
temp16 [8] = h("COLUMN_GUID",36,16,0,0,true,true,false);
temp16 [9] = h("COLUMN_PROPID",38,4,0,0,true,true,false);
temp16 [10] = h("ORDINAL_POSITION",38,4,0,0,true,true,false);
temp16 [11] = h("SAMPLE_PCT",38,2,0,0,true,true,false);
temp16 [12] = h("LAST_UPDATE_TIME",111,8,0,0,true,true,false);
temp16 [13] = h("NO_OF_RANGES",38,4,0,0,true,true,false);
temp16 [14] = h("COLUMN_CARDINALITY",38,8,0,0,true,true,false);
temp16 [15] = h("TUPLE_CARDINALITY",38,8,0,0,true,true,false);
temp16 [16] = h("TABLE_CARDINALITY",38,8,0,0,true,true,false);
temp16 [17] = h("AVG_COLUMN_LENGTH",109,4,0,0,true,true,false);
cpu = temp16;
ppv[] temp17 = new ppv[42];
temp17 [0] = h("TABLE_CATALOG",231,256,0,0,true,true,false);
temp17 [1] = h("TABLE_SCHEMA",231,256,0,0,true,true,false);
temp17 [2] = h("TABLE_NAME",231,256,0,0,false,true,false);
temp17 [3] = h("COLUMN_NAME",231,256,0,0,true,true,false);
temp17 [4] = h("COLUMN_GUID",36,16,0,0,true,true,false);
temp17 [5] = h("COLUMN_PROPID",38,4,0,0,true,true,false);
temp17 [6] = h("ORDINAL_POSITION",38,4,0,0,true,true,false);
temp17 [7] = h("COLUMN_HASDEFAULT",104,1,0,0,true,true,false);
temp17 [8] = h("COLUMN_DEFAULT",231,4000,0,0,true,true,false);
temp17 [9] = h("COLUMN_FLAGS",38,4,0,0,true,true,false);
temp17 [10] = h("IS_NULLABLE",104,1,0,0,true,true,false);
temp17 [11] = h("DATA_TYPE",52,0,0,0,false,true,false);
temp17 [12] = h("TYPE_GUID",36,16,0,0,true,true,false);
temp17 [13] = h("CHARACTER_MAXIMUM_LENGTH",38,4,0,0,true,true,false);
temp17 [14] = h("CHARACTER_OCTET_LENGTH",38,4,0,0,true,true,false);
temp17 [15] = h("NUMERIC_PRECISION",38,2,0,0,true,true,false);
temp17 [16] = h("NUMERIC_SCALE",38,2,0,0,true,true,false);
temp17 [17] = h("DATETIME_PRECISION",38,4,0,0,true,true,false);
temp17 [18] = h("CHARACTER_SET_CATALOG",231,256,0,0,true,true,false);
temp17 [19] = h("CHARACTER_SET_SCHEMA",231,256,0,0,true,true,false);
temp17 [20] = h("CHARACTER_SET_NAME",231,256,0,0,true,true,false);
temp17 [21] = h("COLLATION_CATALOG",231,256,0,0,true,true,false);
temp17 [22] = h("COLLATION_SCHEMA",231,256,0,0,true,true,false);
temp17 [23] = h("COLLATION_NAME",231,256,0,0,true,true,false);
temp17 [24] = h("DOMAIN_CATALOG",231,256,0,0,true,true,false);
temp17 [25] = h("DOMAIN_SCHEMA",231,256,0,0,true,true,false);
temp17 [26] = h("DOMAIN_NAME",231,256,0,0,true,true,false);
temp17 [27] = h("DESCRIPTION",231,2,0,0,true,true,false);
temp17 [28] = h("COLUMN_LCID",38,4,0,0,true,true,false);
temp17 [29] = h("COLUMN_COMPFLAGS",38,4,0,0,true,true,false);
temp17 [30] = h("COLUMN_SORTID",38,4,0,0,true,true,false);
temp17 [31] = h("COLUMN_TDSCOLLATION",173,5,0,0,true,true,false);
temp17 [32] = h("IS_COMPUTED",104,1,0,0,true,true,false);
temp17 [33] = h("SS_XML_SCHEMACOLLECTION_CATALOGNAME",231,256,0,0,true,true,false);
temp17 [34] = h("SS_XML_SCHEMACOLLECTION_SCHEMANAME",231,256,0,0,true,true,false);
temp17 [35] = h("SS_XML_SCHEMACOLLECTIONNAME",231,256,0,0,true,true,false);
temp17 [36] = h("SS_UDT_CATALOGNAME",231,256,0,0,true,true,false);
temp17 [37] = h("SS_UDT_SCHEMANAME",231,256,0,0,true,true,false);
temp17 [38] = h("SS_UDT_NAME",231,256,0,0,true,true,false);
temp17 [39] = h("SS_UDT_ASSEMBLY_TYPENAME",231,8000,0,0,true,true,false);
temp17 [40] = h("SS_IS_SPARSE",104,1,0,0,true,true,false);
temp17 [41] = h("SS_IS_COLUMN_SET",104,1,0,0,true,true,false);
u = temp17;
ppv[] temp18 = new ppv[21];
temp18 [0] = h("TYPE_NAME",231,256,0,0,false,true,false);
temp18 [1] = h("DATA_TYPE",52,0,0,0,false,true,false);
temp18 [2] = h("COLUMN_SIZE",38,4,0,0,true,true,false);
temp18 [3] = h("LITERAL_PREFIX",231,64,0,0,true,true,false);
temp18 [4] = h("LITERAL_SUFFIX",231,64,0,0,true,true,false);
temp18 [5] = h("CREATE_PARAMS",231,64,0,0,true,true,false);
temp18 [6] = h("IS_NULLABLE",104,1,0,0,true,true,false);
temp18 [7] = h("CASE_SENSITIVE",104,1,0,0,true,true,false);
temp18 [8] = h("SEARCHABLE",56,0,0,0,false,true,false);
temp18 [9] = h("UNSIGNED_ATTRIBUTE",38,1,0,0,true,true,false);
temp18 [10] = h("FIXED_PREC_SCALE",50,0,0,0,false,true,false);
temp18 [11] = h("AUTO_UNIQUE_VALUE",48,0,0,0,false,true,false);
temp18 [12] = h("LOCAL_TYPE_NAME",231,256,0,0,false,true,false);
temp18 [13] = h("MINIMUM_SCALE",38,2,0,0,true,true,false);
temp18 [14] = h("MAXIMUM_SCALE",38,2,0,0,true,true,false);
temp18 [15] = h("GUID",36,16,0,0,true,true,false);
temp18 [16] = h("TYPELIB",231,2,0,0,true,true,false);
temp18 [17] = h("VERSION",231,2,0,0,true,true,false);
temp18 [18] = h("IS_LONG",50,0,0,0,false,true,false);
temp18 [19] = h("BEST_MATCH",104,1,0,0,true,true,false);
temp18 [20] = h("IS_FIXEDLENGTH",104,1,0,0,true,true,false);
R = temp18;
ppv[] temp19 = new ppv[8];
temp19 [0] = h("TABLE_CATALOG",231,256,0,0,true,true,false);
temp19 [1] = h("TABLE_SCHEMA",231,256,0,0,true,true,false);
temp19 [2] = h("TABLE_NAME",231,256,0,0,false,true,false);
temp19 [3] = h("CONSTRAINT_CATALOG",231,256,0,0,true,true,false);
temp19 [4] = h("CONSTRAINT_SCHEMA",231,256,0,0,true,true,false);
temp19 [5] = h("CONSTRAINT_NAME",231,256,0,0,false,true,false);
temp19 [6] = h("CHECK_CLAUSE",231,8000,0,0,true,true,false);
temp19 [7] = h("DESCRIPTION",231,2,0,0,true,true,false);
N = temp19;
}
/// <summary>
/// Returns the descriptors a query asks for, each wrapped through ppZ.Q. A null query, or a select
/// list of exactly one item named "*", takes all columns in array order. Any other list is resolved
/// name by name in the query's own order.
/// </summary>
public static XAZ p(ppv[] columns,MM query)
{XAZ result=new XAZ();bool selectAll= query==null;
// Only a one-item "*" list selects everything. A list such as "*, name" takes the lookup path,
// where "*" is searched for as a column name.
if(!selectAll){YY select=(YY)query;if(select.u!=null && select.u.X()==1){string first= select.u.v(0).C;if(first!=null && first.Equals("*")){selectAll=true;}}}
if(selectAll){foreach(ppv column in columns){result.Add(ppZ.Q(column));}}
else{XFN< YZ> items=((YY)query).u.D();try{
// A repeated name is looked up and appended again, so the result can hold the same column twice.
// An unknown name stops the projection with a pWR of code 20 built from that name.
while(items.MoveNext()){string name=items.Current.C;ppv column=D(columns,name);if(column==null){throw new pWR(20,pWK.G(name));}result.Add(ppZ.Q(column));}}
finally{if(items!=null){((IDisposable)items).Dispose();}}}
return result;}

/// <summary>
/// Linear scan that returns the first descriptor whose R matches name under XFY.i. Descriptors with
/// a null R are skipped. Null is returned when nothing matches, and p turns that into an error.
/// </summary>
public static ppv D(ppv[] columns,string name)
{foreach(ppv column in columns){string columnName=column.R;if(columnName!=null && XFY.i(columnName,name)){return column;}}
return null;}

/// <summary>
/// Builds one column descriptor by copying each argument into its own field. No argument is checked
/// or changed.
/// </summary>
public static ppv h(string name,byte dataType,int length,int precision,int scale,bool nullable,bool flagA,bool flagB)
{ppv column=new ppv();column.R=name;column.G=dataType;column.e=length;column.k=precision;column.U=scale;column.c=nullable;column.J=flagA;column.V=flagB;return column;}

}

/// <summary>
/// Handles statements aimed at the sysdatabases table and sends the resulting rows back through P.
/// </summary>
internal sealed class pGJ:ppK
{
private ppG server;
public pGJ(ppG owner)
{server=owner;}

/// <summary>
/// The statement must yield a select through D(); otherwise a code 16 error built from
/// statement.l() is thrown. The table is resolved from the select and checked against schema "dbo"
/// and the name in h before any rows are built.
/// </summary>
public override void tq(ppq session,pXA statement,object[] args)
{pXF select=statement.D();
if(select==null){throw new pWR(16,pWK.b(statement.l()));}
try{pXl table=pXA.p(select.O);
// The first argument to c is null, so only the schema and table name take part in the match.
if(table.c(null,"dbo",h)){ppN rows=BuildDatabaseList(select);
P(session,rows,0,false);}
else{throw new pWR(16,pWK.w(table.v));}}
catch(Exception ex){throw new pWR(16,XTv.c(ex));}}
/// <summary>
/// Builds the result for a select on sysdatabases. Columns come from pGe.p over pGe.c, so column
/// order follows the query. Each element of server.I becomes one row.
/// </summary>
private ppN BuildDatabaseList(MM query)
{ppN result;
try{XAZ columns= pGe.p(pGe.c,query);
XFA columnIndexes=new XFA();string[]names=new string[columns.c()];
// The name for each output position is read from the descriptor's "COLUMN_NAME" attribute and
// recorded both in columnIndexes and in names.
for(int i=0;i<columns.c();i++){XCW column= (XCW)columns.K(i);string name=column.LP("COLUMN_NAME");columnIndexes.v(name,i);names[i]=name;}
XAZ rows=new XAZ();
for(int i=0;server.I!=null && i<server.I.Length;i++){XAZ row= new XAZ();
foreach(string name in names){ if(name.Equals("name")){row.Add(server.I[i]);}else{throw new pWR(16,pWK.G(name));}}
rows.Add(row);}
// Pairs the projected column descriptors with the collected rows; each row holds one value per
// selected column.
result= new ppZ(columns,rows);}
catch(Exception ex){throw new pWR(16,XTv.c(ex));}
return result;}

/// <summary>
/// Table name that pGJ.tq matches the target of a select against.
/// </summary>
public static string h= "sysdatabases";
}

/// <summary>
/// Handles procedure-call statements and returns rows only for one known procedure name.
/// </summary>
internal sealed class pGA:ppK
{
/// <summary>
/// Owner whose cot value is passed to every pWi record written by U.
/// </summary>
private ppG server;
public pGA(ppG owner)
{this.server=owner;}

/// <summary>
/// Resolves the called procedure's name, fills rows when it matches, and then writes the closing
/// records through U unless session.RF() reports true.
/// </summary>
public override void tq(ppq session,pXA statement,object[] args)
{MF call=statement.p();
// A failure while resolving the procedure is rewrapped as a code 16 pWR. Later steps are not
// wrapped.
pXl procedure;try{procedure=pXA.p( call.O);}
catch(Exception ex){throw new pWR(16,XTv.c(ex));}
// Only "sp_oledb_ro_usrname", compared with XFY.i, produces rows, taken from pGF.D(). Any other
// name leaves rows null, so nothing is sent and count stays 0.
ppN rows=null;string procedureName=procedure.v;if(XFY.i(procedureName,"sp_oledb_ro_usrname")){rows= pGF.D();}
// count is whatever O returns after writing the rows into output. It stays 0 when there were no
// rows.
pXK output= new pXK();int count=0;if(rows!=null){count=this.O(session,rows,output,true);}
// When RF() is true, U is skipped and none of its records are written.
if(!session.RF()){U(session,output,ppK.Ha,count);}}

/// <summary>
/// Writes the closing records in a fixed order. When count is non-zero, b is first called with
/// false, and a pWi.j record then carries the count as a long with flags cmv|x and status aw. After
/// that, pWi.r and pWi.N are always written, and the final b call passes true.
/// </summary>
protected internal override void U(ppq session,pXK output,short status,int count)
{if(count!=0){b(session,pWi.cmq,output,false);
pWi.j(output,server.cot,(short)(pWi.cmv|pWi.x),ppK.aw,(long)count);}
pWi.r(output,0);
pWi.N(output,server.cot,(short)0,ppK.Ha,0L);
b(session,pWi.cmq,output,true);}

}

}
