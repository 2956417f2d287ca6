/*
 * Defines the aggregate functions used in queries, plus three helpers: a DISTINCT filter, a
 * one-row placeholder row source and a wrapping visitor. Every aggregate function binds in the
 * same way. Bind demands exactly one argument and asks the overridable BuildDefinition to build a
 * result column from that argument's column metadata. When there is no metadata, Bind falls back
 * to the argument's handle or a default. Subclasses differ only by name, by a fixed result type,
 * or by a rule that maps the argument's type value. DistinctAggregate keeps a table of seen values
 * for each group; Reset empties these tables between executions.
 */
using System;

namespace QueryEngine {
internal class DistinctAggregate : UnaryExpressionBase {
public DistinctAggregate(RoutineReference routine, IRelation relation) : base("DISTINCT", relation) {
SetRoutine(routine);
}
public override void ValidateArguments(ColumnRef2 left, ColumnRef2 right) {
// A right operand that is a Record whose name matches "*" is rejected. Any other right operand,
// including null, goes on to base validation.
bool valid = right == null || !((object)right is Record);
if (!valid) {
valid = !IdentifierComparer.NamesEqual(((Record)(object)right).GetName(), "*");
if (!valid) {
throw new System.Exception("Incorrect syntax near '*': " + GetSqlText());
}
}
base.ValidateArguments(left, right);
}
public override void Reset(ExecutionContext context) {
base.Reset(context);
// Empties each group's seen table but keeps the group entries, so the next execution starts with
// nothing marked as seen.
foreach (SynchronizedTable<object, object> seen in seenValuesByGroup.Values) {
seen.Clear();
}
}
public override void SetOffset(int offset) {
// Only forwards the offset to the operand; with no operand this does nothing.
bool noOperand = GetOperand() == null;
if (!noOperand) {
GetOperand().SetOffset(offset);
}
}
/// <summary>
/// Returns the value the first time it appears in its group, and the null constant for null input
/// or a repeat. For example, the values 5, 5, 7 in one group yield 5, null, 7.
/// </summary>
protected override IValue AddIfDistinct(IValue value) {
IRowVisitor group;
SynchronizedTable<object, object> seen;
IValue result;
bool present = value != null && !value.IsNull();
if (!present) {
result = nullValue;
} else {
// Without a grouped operand, every value is filed under the static empty group's instance id, so
// all values are treated as one group.
group = GetOperand() != null && GetOperand().HasGroup() ? ((IIndexed)(object)GetOperand()).GetGroupKey() : emptyGroup;
present = seenValuesByGroup.ContainsKey((object)group.GetInstanceId());
if (!present) {
// A group's table is created on the first non-null value seen for that group.
seenValuesByGroup.Swap(group.GetInstanceId(), new SynchronizedTable<object, object>());
}
seen = seenValuesByGroup.GetItem(group.GetInstanceId());
present = !seen.ContainsKey(value.GetValue());
if (!present) {
result = nullValue;
} else {
// Marks the raw value as seen; the stored entry is only a placeholder.
seen.Swap(value.GetValue(), (object)nullValue);
result = value;
}
}
return result;
}
protected override IValue PassThrough(IValue value) {
IValue result = value;
return result;
}
private static IValue nullValue = ConstantValue2.Null;
private static IRowVisitor emptyGroup = new ExpressionList2(0);
/// <summary>
/// Maps a group instance id to the values already returned for that group.
/// </summary>
private SynchronizedTable<int, SynchronizedTable<object, object>> seenValuesByGroup = new SynchronizedTable<int, SynchronizedTable<object, object>>();
}

/// <summary>
/// Row source with one row of one column whose only cell is the string "1".
/// </summary>
internal class DummyRowSource : DbConnection2 {
private DummyRowSource() {
rows = new object[1];
object[] rowArray = rows;
int index = 0;
object[] row = new object[1];
row[0] = "1";
rowArray[index] = row;
DummyRowSource source = this;
ColumnMetadata[] dummyColumns = new ColumnMetadata[1];
dummyColumns[0] = ExtendedDescriptor.FromDescriptor(0, "#DUMMY", "#DUMMY", "id", "id", new ColumnMetadata("id", 16, 0));
source.columns = dummyColumns;
}
public static bool IsDummyField(QueryField field) {
bool result = IsDummyName(field.GetColumnName());
return result;
}
/// <summary>
/// True only for a non-null name ending in "#DUMMY"; IsDummyField applies this test to a field's
/// column name.
/// </summary>
public static bool IsDummyName(string name) {
bool result = name != null && name.EndsWith("#DUMMY");
return result;
}
public static DbConnection2 CreateDefault() {
DbConnection2 result = Create();
return result;
}
public static DummyRowSource Create() {
DummyRowSource result = new DummyRowSource();
return result;
}
public bool HasNoRows() {
bool result = false;
return result;
}
public bool AdvanceRow() {
// Position starts at -1, so the first call moves it to 0 and returns true. Every later call
// returns false until ResetToStart(-1) sets position back to -1.
bool result = (position = position + 1) == 0;
return result;
}
public bool ResetToStart(int target) {
bool result;
bool other = !(target == -1);
if (!other) {
position = -1;
result = true;
} else {
result = false;
}
return result;
}
public void Close() {
}
public ColumnMetadata[] GetColumns() {
ColumnMetadata[] result = columns;
return result;
}
public object GetValue(int column) {
// Ignores position and returns the cell of the single row for any valid column index, or null when
// the index is out of range.
object result = column >= 0 && column < GetColumnCount() ? ((object[])rows[0])[column] : null;
return result;
}
public object GetCell(int column, int row) {
// The row argument is ignored; only the column index is checked.
object result = column >= 0 && column < GetColumnCount() ? ((object[])rows[0])[column] : null;
return result;
}
public int GetColumnCount() {
int result = columns.Length;
return result;
}
public int GetRowCount() {
int result = -1;
return result;
}
public void Initialize(IStateSink sink) {
}
private object[] rows;
private ColumnMetadata[] columns;
private int position = -1;
}

internal abstract class AggregateFunction : FunctionBase {
protected AggregateFunction(string name, int functionId) : base(name, functionId, 1, 1) {
fixedId = functionId;
}
/// <summary>
/// -99 means no fixed result type. Only the constructor that takes a functionId replaces it, and
/// BuildDefinition then uses that id instead of the argument's GetPrecision value.
/// </summary>
private readonly int fixedId = -99;
protected AggregateFunction(string name) : base(name, -99, 1, 1) {
}
/// <summary>
/// Builds the result column from the argument's column metadata, keeping its length and its type
/// unless a fixed type was given;
/// returns null when the argument has no column metadata, and Bind then falls back to the
/// argument's handle.
/// </summary>
protected virtual IProvider BuildDefinition(IProvider[] arguments) {
ColumnMetadata column = arguments[0].GetItem();
IProvider result;
bool known = !(column == null);
if (!known) {
result = null;
} else {
// For example, COUNT stores 11, so its result type is 11 whatever the argument's type. MIN and MAX
// have no fixed id and copy the argument's value.
result = new ConnectionContext(new ExtendedDescriptor(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), (fixedId != -99) ? fixedId : column.GetPrecision(), 0, column.GetMaxLength(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
}
return result;
}
public override bool IsAggregate() {
bool result = true;
return result;
}
public override object Evaluate(EvaluationContextBase context, object[] values) {
object result = null;
return result;
}
public override bool AllowsNull() {
bool result = true;
return result;
}
public override bool IsDeterministic() {
bool result = true;
return result;
}
public override IProvider Bind(IProvider[] arguments) {
IProvider definition;
ColumnMeta meta;
IProvider result;
// Zero or several arguments throw. With one argument, a built definition wins; otherwise the
// argument's handle is used, or a default ColumnMeta when the handle is null.
bool single = arguments.Length == 1;
if (!single) {
throw new System.Exception("Wrong list of parameters in the aggregate function " + GetFunctionName());
}
definition = BuildDefinition(arguments);
bool missing = definition == null;
if (!missing) {
result = definition;
} else {
meta = arguments[0].GetHandle();
bool known = !(meta == null);
if (!known) {
meta = ColumnMeta.CreateDefault();
}
result = new ConnectionContext(null, meta);
}
return result;
}
public static string AverageName = "AVG";
public static string StdDevName = "STDEV";
public static string StdDevPopName = "STDEVP";
public static string VarianceName = "VAR";
public static string VariancePopName = "VARP";
public static string MedianName = "MEDIAN";
public static string SumName = "SUM";
public static string MaxName = "MAX";
public static string MinName = "MIN";
public static string CountName = "COUNT";
public static string CountBigName = "COUNT_BIG";
}

internal sealed class CountFunction : AggregateFunction {
/// <summary>
/// COUNT fixes the result type value at 11 and COUNT_BIG at 12, so neither depends on the argument.
/// </summary>
public CountFunction() : base(AggregateFunction.CountName, 11) {
}
}

internal sealed class CountBigFunction : AggregateFunction {
public CountBigFunction() : base(AggregateFunction.CountBigName, 12) {
}
}

internal sealed class SumFunction2 : AggregateFunction {
public SumFunction2() : base(AggregateFunction.SumName) {
}
protected override IProvider BuildDefinition(IProvider[] arguments) {
ColumnMetadata column = arguments[0].GetItem();
int dataType;
IProvider result;
bool known = !(column == null);
if (!known) {
result = null;
} else {
dataType = column.GetPrecision();
// SUM widens the argument's type value: 2 becomes 11, and 10 or 11 becomes 12. Any other value is
// kept, so an argument reporting 10 yields a result of type 12.
switch (dataType) {
case 2:
dataType = 11;
break;
case 10:
case 11:
dataType = 12;
break;
}
result = new ConnectionContext(new ExtendedDescriptor(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), dataType, 0, column.GetMaxLength(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
}
return result;
}
}

internal class NumericAggregateFunction : AggregateFunction {
public NumericAggregateFunction() : base(AggregateFunction.AverageName) {
}
protected NumericAggregateFunction(string name) : base(name) {
}
protected override IProvider BuildDefinition(IProvider[] arguments) {
ColumnMetadata column = arguments[0].GetItem();
int dataType;
IProvider result;
bool known = !(column == null);
if (!known) {
result = null;
} else {
dataType = column.GetPrecision();
// Only 7 is kept; any other type value becomes 8. AVG, MEDIAN, STDEV, STDEVP, VAR and VARP all
// share this rule.
if (dataType != 7) {
dataType = 8;
}
result = new ConnectionContext(new ExtendedDescriptor(-1, "", "", "", "", GetFunctionName(), GetFunctionName(), dataType, 0, column.GetMaxLength(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
}
return result;
}
}

internal sealed class MedianFunction : NumericAggregateFunction {
public MedianFunction() : base(AggregateFunction.MedianName) {
}
}

internal sealed class StdDevFunction : NumericAggregateFunction {
public StdDevFunction() : base(AggregateFunction.StdDevName) {
}
}

internal sealed class StdDevPopFunction : NumericAggregateFunction {
public StdDevPopFunction() : base(AggregateFunction.StdDevPopName) {
}
}

internal sealed class VarianceFunction : NumericAggregateFunction {
public VarianceFunction() : base(AggregateFunction.VarianceName) {
}
}

internal sealed class VariancePopFunction : NumericAggregateFunction {
public VariancePopFunction() : base(AggregateFunction.VariancePopName) {
}
}

internal sealed class MinFunction : AggregateFunction {
public MinFunction() : base(AggregateFunction.MinName) {
}
}

internal sealed class MaxFunction : AggregateFunction {
public MaxFunction() : base(AggregateFunction.MaxName) {
}
}

/// <summary>
/// Keeps an inner visitor that GetInner exposes. Accept skips a null visitor, otherwise calls
/// Dispatch, and rethrows any exception unchanged.
/// </summary>
internal abstract class DelegatingVisitor<T> : VisitorBase<T> {
public DelegatingVisitor(VisitorBase<T> inner) {
this.inner = inner;
}
public void Accept<TSource>(IElementVisitor<TSource, T> visitor) {
try {
bool missing = visitor == null;
if (!missing) {
this.Dispatch<TSource>(visitor);
}
} catch (System.Exception) {
throw;
}
}
public VisitorBase<T> GetInner() {
VisitorBase<T> result = inner;
return result;
}
protected abstract void Dispatch<TSource>(IElementVisitor<TSource, T> visitor);
private VisitorBase<T> inner;
}
}
