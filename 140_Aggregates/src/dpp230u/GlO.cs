/*
 * Collects the GFF reference nodes found anywhere inside a condition tree, and builds a list of
 * output column descriptions. GlO.F creates one list and passes it through mutually recursive
 * collectors for conditions, expressions, sources, joins and references. Each collector dispatches
 * on the node's concrete type, ignores types it does not match, and appends to the same shared
 * list. GlF takes column references one at a time through fu, may skip some, appends a built
 * column for each one it keeps, and stores the last exception it caught instead of throwing it.
 */
using System;
namespace dpp230u{
internal sealed class
GlO{
public static Gnn<GOT> F(GOJ condition){
Gnn<GOT> found = new Gnn<GOT>();
CollectFromCondition(found,condition);
Gnn<GOT> result = found;
return result;
}

/// <summary>
/// Only GFF references are added to the list. GFE, GXW and GTq references are looked through to the
/// expressions they hold. The enumerator is disposed in finally, so it is released even when a
/// nested visit throws.
/// </summary>
private static void CollectFromReference(Gnn<GOT> found,GOT reference){
if (reference is GFE){
GOE<GOF> items = ((GFE)reference).J().T();
try{
while(items.MoveNext()){
GOF item = items.get_Current();
CollectFromExpression(found,item);
}}finally{
if (items != null)items.Dispose();
}}else if (
((reference is GXW)  ||  (reference is GTq) )){
CollectFromExpression(found,reference.Pe());
}else if (reference is GFF){
found.Add(reference);
}}

/// <summary>
/// Walks the join's source first. Only when the join has a spec does it walk the spec's condition,
/// recurse into the next join through n(), and visit the q().A() expressions.
/// </summary>
private static void CollectFromJoin(Gnn<GOT> found,GXr join){
CollectFromSource(found,join.W());
GFJ joinSpec = join.i();
if (joinSpec != null){
CollectFromCondition(found,joinSpec.p());
CollectFromJoin(found,joinSpec.n());
GOE<GOF> items = join.q().A().T();
try{
while(items.MoveNext()){
GOF item = items.get_Current();
CollectFromExpression(found,item);
}}finally{
if (items != null)items.Dispose();
}}}

private static void CollectFromSource(Gnn<GOT> found,GTz source){
if (source is GXU){
GXU pair = (GXU)source;
CollectFromSource(found,pair.d());
CollectFromSource(found,pair.p());
}else if (source is GXd){
GXd select = (GXd)source;
GOE<GOT> references = select.oS().T();
try{
while(references.MoveNext()){
GOT reference = references.get_Current();
CollectFromReference(found,reference);
}}finally{
if (references != null)references.Dispose();
}CollectFromCondition(found,select.oa());
GOE<GXr> joins = select.J().T();
try{
while(joins.MoveNext()){
GXr join = joins.get_Current();
CollectFromJoin(found,join);
}}finally{
if (joins != null)joins.Dispose();
}}}

private static void CollectFromExpression(Gnn<GOT> found,GOF expression){
if (expression is GOT){
CollectFromReference(found,(GOT)expression);
}else if (expression is GXp){
CollectFromSource(found,((GXp)expression).m());
}else if (expression is GTE){
CollectFromExpression(found,((GTE)expression).d());
CollectFromExpression(found,((GTE)expression).E());
}else if (expression is GOJ){
CollectFromCondition(found,(GOJ)expression);
}else if (expression is GFq){
GOF[] parts = ((GFq)expression).J();
for (int index = 0;index < parts.Length;index++){
GOF part = parts[index];
CollectFromExpression(found,part);
}}}

private static void CollectFromCondition(Gnn<GOT> found,GOJ condition){
if (condition is GOz){
GOz binary = (GOz)condition;
CollectFromExpression(found,binary.U());
CollectFromExpression(found,binary.H());
}else if (condition is GFB){
GFB unary = (GFB)condition;
CollectFromExpression(found,unary.n());
}else if (condition is GFV){
GFV subquery = (GFV)condition;
CollectFromSource(found,subquery.c());
}else if (condition is GFd){
GFd inCondition = (GFd)condition;
CollectFromExpression(found,inCondition.q());
GOF values = inCondition.W();
if (values != null){
// A non-null value list is cast to GXp, so any other type throws here.
CollectFromSource(found,((GXp)values).m());
}}else if (condition is GFG){
GFG predict = (GFG)condition;
if (predict.q() != null){
CollectFromExpression(found,predict.q());
// W() is visited only when q() is present and YW.QK fails for "PREDICT TRUE" against c(). O()
// below is visited in every case, even when q() is null.
if (!YW.QK("PREDICT TRUE",predict.c())){
CollectFromExpression(found,predict.W());
}}
 CollectFromExpression(found,predict.O());
}}
public GlO(){}}
}

namespace dpp230u{
using System;
using evdefen.ado;
using dppc0a;
internal sealed class
GlF:hq{
private Exception lastError;
private mJ columns;
private GKn columnFilter;
private bool overrideAttributes = false;
private bool tolerateMissing = false;
public GlF(bool tolerate):base(){
columns = new mJ();
tolerateMissing = tolerate;
}

public void m(bool value){
overrideAttributes = value;
}

public void Y(GKn filter){
columnFilter = filter;
}

/// <summary>
/// With tolerateMissing on, a null column is replaced by a placeholder built from the table name
/// and the expression's name. The table name is empty when table is null. This way an unresolved
/// column still produces an entry.
/// </summary>
public void fu(Gnl context,GXr table,GOT expression,GzG column){
string tableName;
string columnName;
if (tolerateMissing){
tableName = ((table == null)?"":table.F());
columnName = expression.i();
if (((column == null) ) ){
column = new GzG(-1,"","",tableName,columnName,16,0,2000,0,0,false,false,false,true,true,false,false,null,null,null);
 }}
string source = column.p();
string name = column.i();
if (table != null){
source = table.R();
 }
bool skip = false;
// Only GXm expressions can be skipped: pseudo columns that the filter rejects, or columns whose
// Z() is true. An exception during these checks goes to lastError, and the column is still added.
// Other expressions take their name from W().
if (expression is GXm){
try{
bool isPseudo = YW.Qb(column.DP("IsPseudoColumn"),false);
if (isPseudo  &&  (columnFilter != null)  &&  !columnFilter.m(source,name)){
skip = true;
 }else if (
column.Z()){
skip = true;
 }}catch(Exception ex){
lastError = ex;
}}else{
name = expression.W();
 }
if (!skip){
columns.n((GzG)this.BuildColumn(columns.c(),column,source,name));
 }}

/// <summary>
/// With tolerateMissing on, an error whose F() passes YW.QK against "COLUMN_NOT_FOUND" is reported
/// back as handled through handled[0]. Otherwise the flag is left as it was.
/// </summary>
public void j(Gnl context,GXr table,GOT expression,rB error,bool[] handled){
if (tolerateMissing){
if (YW.QK(error.F(),"COLUMN_NOT_FOUND")){
handled[0] = true;
 }}}

public mJ m(){
mJ result = columns;
return result;
}

public Exception Y(){
Exception result = lastError;
return result;
}

/// <summary>
/// When overrideAttributes is set, hf() is replaced by true and hY() and hn() by false. Every other
/// attribute is taken from the source column.
/// </summary>
private GzT BuildColumn(int ordinal,GzG column,string source,string name){
GzT result;
if (overrideAttributes){
result = new GzT(ordinal,column.n(),column.U(),column.p(),source,name,name,column.m(),column.W(),column.X(),column.s(),column.V(),column.q(),column.g(),column.Z(),true,column.hh(),false,false,column.hC(),column.hr(),Gzq.Y(column));
}else{
result = new GzT(ordinal,column.n(),column.U(),column.p(),source,name,name,column.m(),column.W(),column.X(),column.s(),column.V(),column.q(),column.g(),column.Z(),column.hf(),column.hh(),column.hY(),column.hn(),column.hC(),column.hr(),Gzq.Y(column));
 }
return result;
}

}}
