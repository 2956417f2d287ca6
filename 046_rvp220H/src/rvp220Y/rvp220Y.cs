/*
 * Turns a query whose select list holds window functions into joins. SGn.wi copies the statement,
 * and for each column with an OVER clause builds a derived table from a second copy, holding that
 * function without OVER plus its PARTITION BY expressions. It replaces the column with a reference
 * into that table and left-joins the table on the partition expressions. It returns null for cases
 * it does not rewrite. SGU is a node whose PQ passes the source's KV a one-column list built from
 * Nl().
 */
using EvdeFen.Adoron;
using System;
namespace rvp220Y {
internal class SGU : SXP, SYa, Stn, StR, StG, Stm {

public SGU(IGP column, StR scope, IRe table) : base((Idj)column, scope, table) {
}

protected SGU(SGU other) : base((SYa)other) {
}

/// <summary>
/// Cloning goes through the protected copy constructor, so copies keep the runtime type SGU.
/// </summary>
protected override SYz NB() {
SYz copy=new SGU(this);
return copy;
}

public override VSa PQ(VSa source) {
IeR factory=IeR.sa();
IdF<Idj> columns=new IdF<Idj>();
columns.Add((IGP)Nl());
VSa result=source.KV(factory.sY(columns));
return result;}

/// <summary>
/// Da is constant true for every SGU instance.
/// </summary>
public override bool Da() {
bool result=true;
return result;}

}
internal sealed class SGn : SGd {

public SGn(FeY b, Fab c) : base(b, c) {
}

protected override IRw wi(FeY context) {
IRw statement=context.Vl().d().d();
// Only IRt statements are rewritten; anything else yields null.
if (!(statement is IRt)){
return null;}
IdF<Idj> columns=statement.sc();
IkV<IGP> windowColumns=null;
IdS<Idj> columnEnumerator=columns.sR();
try {
while (columnEnumerator.MoveNext()){
Idj column=columnEnumerator.Current;
if (column is IGP){
IGP windowColumn=(IGP)column;
IRV over=windowColumn.d();
// Columns without an OVER clause stay as they are and are not collected.
if (over == null){
continue;}
if (windowColumns == null){
windowColumns=new IkV<IGP>();}
// One window function rejected by SGj.F aborts the whole rewrite, even if other columns would
// qualify.
if (!SGj.F(windowColumn.F())){
return null;}
windowColumns.Add(windowColumn);}
}
}
finally {
if (columnEnumerator != null) ((IDisposable)columnEnumerator).Dispose();
}
if (windowColumns == null){
return null;}
IdF<IdL> groupBy=statement.sQ();
// Unlike the other unsupported cases, a non-empty GROUP BY throws instead of returning null.
if (groupBy != null && groupBy.sV() > 0) {
throw new System.Exception("Cannot use GROUP BY in a query containing OVER clause.");}
IRt result=(IRt)statement.sh();
IdF<Idj> resultColumns=result.sc();
IkV<IRe> partitions=new IkV<IRe>();
IkV<IdC> conditions=new IkV<IdC>();
VSh<IGP> windowEnumerator=windowColumns.W();
try {
while (windowEnumerator.MoveNext()){
IGP windowColumn=windowEnumerator.Current;
IRV over=windowColumn.d();
IdF<IdL> partitionBy=over.d();
IdF<IRI> orderBy=over.j();
// An OVER clause with ORDER BY or a frame is not rewritten.
if (orderBy != null && orderBy.sV() > 0) {
return null;}
IGF frame=over.p();
if (frame != null) {
return null;}
string alias=windowColumn.E();
string partitionName=SdS.S(windowColumn.F())+"_partition";
IGP aggregate=new IGP(windowColumn.F(),alias,windowColumn.p());
IdF<Idj> partitionColumns=new IdF<Idj>();
partitionColumns.Add(aggregate);
IRt partitionQuery=(IRt)statement.sh();
partitionQuery.fV(partitionColumns);
partitionQuery.C(partitionBy,false);
partitionQuery.fP(new IdF<IRI>());
IRe partitionTable=new IRe((IRw)partitionQuery,partitionName,partitionName);
// Matching is by reference against the original list; because result is a copy, the same index
// finds the column in resultColumns.
for (int index=0; index < columns.sV(); index++){
if (ReferenceEquals(columns.F(index),windowColumn)){
Idj replacement=new IGI(partitionTable,alias);
resultColumns.RemoveAt(index);
resultColumns.v(index,replacement);
break;}}
IkV<IdY> joinConditions=new IkV<IdY>();
IdS<IdL> partitionEnumerator=partitionBy.sR();
try {
while (partitionEnumerator.MoveNext()){
IdL partitionExpression=partitionEnumerator.Current;
if (!(partitionExpression is Idj)){
return null;}
Idj left=(Idj)partitionExpression.sh();
Idj right=(Idj)partitionExpression.sh();
// Each partition expression is cloned twice: one copy is selected in the derived table, the other
// stays outside and is compared to the table's column of the same name.
partitionColumns.Add(right);
joinConditions.Add(new IdY((IdL)left,ImG.Equal,(IdL)new IGI(partitionTable,left.E())));
}
}
finally {
if (partitionEnumerator != null) ((IDisposable)partitionEnumerator).Dispose();
}
IdC condition=null;
// With no PARTITION BY, condition stays null.
if (joinConditions.fK()> 0){
condition=joinConditions.fh(0);
for (int index=1; index < joinConditions.fK() ; index++){
condition=new IdY((IdL)condition,ImG.Equal,(IdL)joinConditions.fh(index));}
}
partitions.Add(partitionTable);
conditions.Add(condition);
}
}
finally {
if (windowEnumerator != null) ((IDisposable)windowEnumerator).Dispose();
}
IGO join=null;
// Walking backward makes the first window's table the outermost join, with later ones nested
// through SdL.r.
for (int index=partitions.fK()-1; index >= 0 ; index--){
IRe table=SdL.r(partitions.fh(index),join);
IdC condition=conditions.fh(index);
join=new IGO(IeS.Left,table,condition);
}
IdF<IRe> tables=result.r();
bool singleTable=tables.sV()== 1;
// The original FROM tables are chained the same way, each reusing the join type and condition from
// the previous table's join; if that join is missing, the rewrite gives up.
for (int index=tables.sV()- 1; index >= 1 ; index--){
IRe table=SdL.r(tables.F(index),join);
IGO previousJoin=tables.F(index-1).n();
if (previousJoin == null) {
	return null;
}
join=new IGO(previousJoin.F(),table,previousJoin.L());
}
IRe source=SdL.r(tables.F(0),join);
result.fV(resultColumns);
result.fB(source);
// q is called only when the original query had exactly one table.
if (singleTable){
q(source);}
return result;}

}
}
