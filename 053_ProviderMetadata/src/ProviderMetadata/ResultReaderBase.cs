/*
 * A reader base that prepares a FilterTranslator for each payload and asks it which filters,
 * columns and orderings can be pushed down. YN merges the schema of every table from
 * dsg.X().K().pp() into one schema and skips any table whose schema fails to load. Other setup
 * errors are stored and rethrown by Yk under lock(this). When the translator rejects a filter, its
 * recorded unsupported terms are passed to V for handling.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata
{
internal abstract class ResultReaderBase : SqlTypeInfo
{
protected internal FilterTranslator Translator;
protected internal ColumnSchema Schema;
protected internal System.Exception PendingException;
public abstract void Prepare();
public override xxi Yk(ExecutionRequest request)
{
xxi result;
lock(this) {
this.PendingException = null;
result = base.Yk(request);
if (this.PendingException != null)
throw this.PendingException;
}
return result;
}
protected internal override xxi YN(Payload payload)
{
try {
// The payload's own table is loaded first; a failure here goes to PendingException, not the
// per-table catch.
this.Schema = ConnectorUtil.U(this.x, payload.n());

ColumnSet<xVf> tables =  dsg.X().K().pp();
using (var enumerator = tables.X())
{
while (enumerator.MoveNext())
{
var table = enumerator.get_Current();
string tableName = table.n();
try {
this.Schema.B(ConnectorUtil.U(this.x, tableName));
}
catch (System.Exception) {
}
}
}
this.Prepare();
this.Translator.SetColumns(this.Schema);

this.Translator.SetQueryType(QueryKind.SELECT);
this.Translator.SetTableName(payload.n());
this.Translator.SetCommand(payload);
}
catch (System.Exception ex) {
this.PendingException = ex;
}
xxi result = base.YN(payload);
return result;
}
protected internal override bool Yr(BaseNode filter)
{


bool result;

if (this.Translator != null) {
bool supported;
try {
supported = this.Translator.VisitExpression(filter, null, false);
}
catch (System.Exception) {
supported = false;
}
// The translator has already recorded the conditions it refused, so those are handed on here.
if (!supported) {
this.ApplyFilterFixes(TermKind.SELECT);
}
result = supported;
}
else {
result = false;
}

return result;
}
protected internal override bool Yu(xqC order)
{
bool result;
if (Translator == null) {
result = false;
}
else {
try {
// Both the base check and the translator must accept the ordering; any exception counts as not
// supported.
if (base.Yu(order)) {
result = Translator.VisitOrder(order);
}
else {
result = false;
}
}
catch (System.Exception) {
result = false;
}
}
return result;
}
protected internal override bool YY(ColumnDef item)
{
bool result;
if (Translator == null) {
result = false;
}
else {
try {
// A column item needs both the base check and the translator to accept it.
if (base.YY(item)) {
result = Translator.VisitItem(item);
}
else {
result = false;
}
}
catch (System.Exception) {
result = false;
}
}
return result;
}
protected internal void ApplyFilterFixes(TermKind kind)
{
using (var terms = this.Translator.GetUnsupportedFilters().X())
{
while (terms.MoveNext())
{
var term = terms.get_Current();
if (term.Kind == kind)
{
if(term.Value is ComparisonNode) {
ComparisonNode comparison = (ComparisonNode) term.Value;
// For an xVi node or a comparison with a ValueNode right side, the term's value is replaced by
// that right side before it is passed to V. This changes the term held in the translator's list.
if (comparison is xVi || (comparison.B() is ValueNode)) {
term.Value = comparison.B();
}
}
this.V(term.Value, kind);
}
}
}
}
}
}
