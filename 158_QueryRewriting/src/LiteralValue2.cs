/*
 * Constant cell that carries display text besides its value. ToString prints that text, falling
 * back to the shared Null literal's text when it is null.
 */
using QueryRewriting;
namespace QueryRewriting {
class LiteralValue2 : ConstantCell {
string text;
public LiteralValue2(object value, string text) : this(value, text, -99, false) {
}
public LiteralValue2(object value, string text, int sqlType, bool flag) : base(value, sqlType, flag) {
this.text = text;
}
public override void SetValueHook(object value) {
}
public override void SetValue(object value) {
// Calls the base hook directly, since this class's own SetValueHook does nothing.
base.SetValueHook(value);
}
public override string ToString() {
string result = text == null ? Null.ToString() : text;
return result;
}
public static LiteralValue2 One = new LiteralValue2(1, "1");
public static LiteralValue2 Null = new LiteralValue2(null, "<null>");
public static LiteralValue2 ZeroLow = new LiteralValue2(0, "0", 11, false);
public static LiteralValue2 ZeroHigh = new LiteralValue2(0L, "0", 12, false);
}
}
