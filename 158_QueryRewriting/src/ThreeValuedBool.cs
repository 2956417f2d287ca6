/*
 * Boolean literal with three shared instances, True, False and Unknown, where Unknown holds a null
 * value, plus static And and Or over any data values. When both inputs are ThreeValuedBool they
 * are compared with Equals. Otherwise each input is matched against True or False through
 * CompareKeys in the given context.
 */
using QueryRewriting;
namespace QueryRewriting {
class ThreeValuedBool : LiteralValue2 {
/// <summary>
/// Gives True when either side is true, False only when both are false, and Unknown otherwise; e.g.
/// True with Unknown gives True.
/// </summary>
public static ThreeValuedBool And(IDataValue left, IDataValue right, IExecutionContext context) {
ThreeValuedBool result;
if(left is ThreeValuedBool && right is ThreeValuedBool) {
if(left.Equals(True) || right.Equals(True)) {
result = True;
}else if(left.Equals(False) && right.Equals(False)) {
result = False;
}else {
result = Unknown;
}
}else if(IsTrue(left, context) || IsTrue(right, context)) {
result = True;
}else if(IsFalse(left, context) && IsFalse(right, context)) {
result = False;
}else {
result = Unknown;
}
return result;
}
/// <summary>
/// Gives True only when both sides are true, False when either is false, and Unknown otherwise;
/// e.g. True with Unknown gives Unknown.
/// </summary>
public static ThreeValuedBool Or(IDataValue left, IDataValue right, IExecutionContext context) {
ThreeValuedBool result;
if(left is ThreeValuedBool && right is ThreeValuedBool) {
if(left.Equals(True) && right.Equals(True)) {
result = True;
}else if(left.Equals(False) || right.Equals(False)) {
result = False;
}else {
result = Unknown;
}
}else if(IsTrue(left, context) && IsTrue(right, context)) {
result = True;
}else if(IsFalse(left, context) || IsFalse(right, context)) {
result = False;
}else {
result = Unknown;
}
return result;
}
static bool IsTrue(IDataValue value, IExecutionContext context) {
bool matches = value is ThreeValuedBool ? value.Equals(True) : value.CompareKeys(True, context) == 0;
return matches;
}
static bool IsFalse(IDataValue value, IExecutionContext context) {
bool matches = value is ThreeValuedBool ? value.Equals(False) : value.CompareKeys(False, context) == 0;
return matches;
}
ThreeValuedBool() : base(null, null) {
}
ThreeValuedBool(bool value) : base(value, value ? "true" : "false") {
}
public override string ToString() {
object value = this.GetRawValue();
string result = value == null ? LiteralValue2.Null.ToString() : base.ToString();
return result;
}
public override int GetHashCode() {
object value = this.GetRawValue();
// Unknown maps to -2147483647, true to int.MaxValue and false to 0.
return value == null ? -2147483647 : (bool)value ? int.MaxValue : 0;
}
public static ThreeValuedBool True = new ThreeValuedBool(true);
public static ThreeValuedBool False = new ThreeValuedBool(false);
public static ThreeValuedBool Unknown = new ThreeValuedBool();
}
}
