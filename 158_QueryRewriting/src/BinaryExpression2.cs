/*
 * Binary expression node with optional left and right operands and a lazily cached child list.
 * Constancy and binding recurse only into operands that are set. Evaluation and evaluator
 * construction need both operands and pass their two results to the subclass CombineTerms or
 * CombineBounds.
 */
using QueryRewriting;
namespace QueryRewriting {
abstract class BinaryExpression2 : ExpressionBase2 {
IFieldValue left;
IFieldValue right;
/// <summary>
/// Cached operand list. Each SetLeft or SetRight clears it, and the next GetChildren2 call rebuilds
/// it.
/// </summary>
ValueList<IFieldValue> children;protected abstract IDataValue CombineTerms(IDataValue first, IDataValue second);
protected abstract IDataValue CombineBounds(IDataValue first, IDataValue second);
protected BinaryExpression2(string name, IFieldSet parent) : base(name, parent) {
}
internal void SetLeft(IFieldValue value) {
this.left = value;
children = null;
}
internal void SetRight(IFieldValue value) {
this.right = value;
children = null;
}
internal IFieldValue GetLeft() {
IFieldValue result = this.left;
return result;
}
internal IFieldValue GetRight() {
IFieldValue result = this.right;
return result;
}
public override void ReplaceOperand(IFieldValue oldValue, IFieldValue newValue) {
// Both sides are checked separately, so an operand used on both sides is replaced on both.
if(this.left == oldValue) {
SetLeft(newValue);
}
if(this.right == oldValue) {
SetRight(newValue);
}
}
public override bool IsConstant() {
// A missing operand counts as constant, so a null left with a constant right gives true.
bool constant = (this.left == null || this.left.IsConstant()) && (this.right == null || this.right.IsConstant());
return constant;
}
public override void Bind(IExecutionContext context) {
if(this.left != null) {
this.left.Bind(context);
}
if(this.right != null) {
this.right.Bind(context);
}
}
public override ValueList<IFieldValue> GetChildren2() {
ValueList<IFieldValue> result;
if(children != null) {
result = children;
}else {
// With no operands the cache stays null and null is returned, so this check repeats on every call.
if(this.left != null || this.right != null) {
children = new ValueList<IFieldValue>();
if(this.left != null) {
children.Add(this.left);
}
if(this.right != null) {
children.Add(this.right);
}
}
result = children;
}
return result;
}
protected override IDataValue BuildEvaluator(IRowList2 rows) {
sjY.j(this.left != null && this.right != null);
IDataValue result = this.CombineTerms(this.left.JT(rows), this.right.JT(rows));
return result;
}
public override IDataValue Evaluate(IRowList2 rows) {
sjY.j(this.left != null && this.right != null);
IDataValue result = CombineBounds(this.left.Evaluate(rows), this.right.Evaluate(rows));
return result;
}
}
}
