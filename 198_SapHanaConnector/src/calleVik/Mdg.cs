/*
 * Wraps one database value together with a type tag, and adds, subtracts, compares and converts
 * values that may be of different types. The tag is the ordinal of one of fourteen Oc instances.
 * SetValue picks it with TypeOf from the value's runtime type each time the value is set. That
 * ordinal indexes the rows (left or source operand) and columns (right operand or target type) of
 * a 14 by 14 table of Operation singletons, built in the static constructor. The entry points a,
 * m, hX, O and s deal with empty operands first and then hand off to one table cell. Cells that
 * mix a string with another type parse the string and pass the parsed value back through Ky.
 * Mirror-image cells reuse their counterpart by swapping operands and negating, and pairs without
 * their own class fall to GenericOps.
 */
using System;


namespace calleVik {
/// <summary>
/// Holds one value in storedValue and its tag in valueType, and only SetValue assigns both. So Ar()
/// matches the runtime type of the object Au() returns, unless a subclass overrides Au. Every
/// Operation cell unboxes with exact casts such as (short)left.Au(). By C# unboxing rules such a
/// cast throws InvalidCastException if the boxed type differs, even for a widening like int to
/// long.
/// </summary>
internal abstract class Mdg : Mdy {
/// <summary>
/// Enum-like type tag whose ordinal is its position among the static fields below. The ordinals
/// index the operations table directly, so reordering, inserting or removing a field shifts every
/// row and column and sends operations to the wrong cells.
/// </summary>
public sealed class Oc : System.IComparable<Oc> {
/// <summary>
/// Static field initializers run in textual order, so this counter is 0 before the first Oc below
/// is created. Each constructor call then takes the next number.
/// </summary>
private static int nextOrdinal = 0;
private int ordinal = 0;
/// <summary>
/// Private, so the fourteen static fields are the only instances and the counter advances exactly
/// once per field.
/// </summary>
private Oc() {
ordinal = nextOrdinal++;
}
/// <summary>
/// Returns the ordinal. TypeName uses it for equality tests, and the static methods use it as an
/// index into operations.
/// </summary>
public int U() {
int result = ordinal;

return result;
}
/// <summary>
/// Orders tags by declaration position, so byte sorts before short and O sorts last. A null other
/// throws NullReferenceException when its ordinal is read.
/// </summary>
public int CompareTo(Oc other) {
int result = ordinal.CompareTo(other.ordinal);

return result;
}
public static Oc a = new Oc();
public static Oc h = new Oc();
public static Oc x = new Oc();
public static Oc R = new Oc();
public static Oc I = new Oc();
public static Oc b = new Oc();
public static Oc g = new Oc();
public static Oc F = new Oc();
public static Oc W = new Oc();
public static Oc q = new Oc();
public static Oc V = new Oc();
public static Oc e = new Oc();
public static Oc D = new Oc();
/// <summary>
/// O (13) stands for null or any unlisted type. Its whole row and its whole column in operations
/// are GenericOps.
/// </summary>
public static Oc O = new Oc();
}


/// <summary>
/// Tag of storedValue. It is written only by SetValue, from TypeOf, and read through Ar().
/// </summary>
private Oc valueType;
/// <summary>
/// Read as operations[left or source ordinal][right or target ordinal]. It is filled once by the
/// static constructor and shared by every instance.
/// </summary>
private static Operation[][] operations;
/// <summary>
/// Supplied by each subclass. The date/string cells pass the date operand's Ah() as the sqlType
/// when they parse the string operand.
/// </summary>
public abstract int Ah();
private object storedValue = null;
/// <summary>
/// Normalizes before storing, so a System.DateTime argument is stored and tagged as a gh (W) rather
/// than falling through to O.
/// </summary>
protected Mdg(object initialValue, bool asTime) {
initialValue = Normalize(initialValue, asTime);
SetValue(initialValue);
}
/// <summary>
/// Leaves every value that is neither gh nor DateTime as it is, and wraps a DateTime in a new gh.
/// An existing gh is replaced by an SM only when asTime is true and its tK() returns 2. In every
/// other case the gh is kept.
/// </summary>
private static object Normalize(object value, bool asTime) {
gh timestamp;
object result;

if (!(value is gh)) {
if (value is System.DateTime) {
result = new gh((System.DateTime)value);
} else {
result = value;
}
} else {
timestamp = (gh)value;
if (asTime && timestamp.tK() == 2) {
result = ToTime(timestamp);
} else {
result = timestamp;
}
}
return result;
}
/// <summary>
/// Builds an SM through SM.U from four parts read off the gh with tb(), ty(), tg() and ti().
/// Normalize, ParseTime and the time/date cells all share this conversion.
/// </summary>
private static SM ToTime(gh timestamp) {
SM result = SM.U(timestamp.tb(), timestamp.ty(), timestamp.tg(), timestamp.ti());

return result;
}
/// <summary>
/// Turns a tag back into the readable name used in error messages by testing the ordinal against
/// each Oc in turn. A value tagged O is reported by the full name of its stored object's runtime
/// type.
/// </summary>
private static string TypeName(Mdy value) {
int type = value.Ar();

if (type == Oc.a.U()) {
return "byte";
} else if (type == Oc.h.U()) {
return "short";
} else if (type == Oc.x.U()) {
return "integer";
} else if (type == Oc.R.U()) {
return "long";
} else if (type == Oc.I.U()) {
return "float";
} else if (type == Oc.b.U()) {
return "double";
} else if (type == Oc.g.U()) {
return "string";
} else if (type == Oc.F.U()) {
return "boolean";
} else if (type == Oc.W.U()) {
return "date";
} else if (type == Oc.q.U()) {
return "decimal";
} else if (type == Oc.V.U()) {
return "binary";
} else if (type == Oc.e.U()) {
return "time";
} else if (type == Oc.D.U()) {
return "uuid";
} else {
return value.Au().GetType().ToString();
}
}
/// <summary>
/// The only place that writes storedValue and valueType, which keeps the tag in step with the
/// value. It does not call Normalize, so values that arrive through KV are tagged as given: a raw
/// DateTime passed there becomes O, not W.
/// </summary>
private void SetValue(object value) {
this.valueType = TypeOf(value);
storedValue = value;
}
/// <summary>
/// Row or column index of this value in operations, from 0 to 13.
/// </summary>
public int Ar() {
int result = this.valueType.U();

return result;
}
/// <summary>
/// Every Operation cell reads operands through this, so an override changes what the cells unbox.
/// </summary>
public virtual object Au() {
object result = storedValue;

return result;
}
/// <summary>
/// Replaces the value and re-tags it through SetValue, without the constructor's DateTime and time
/// normalization.
/// </summary>
public virtual void KV(object value) {
SetValue(value);
}
/// <summary>
/// Does nothing here. The string-parsing cells call it with the parsed value, so any caching of
/// that value needs an override in a subclass.
/// </summary>
public virtual void Ky(object value) {
}
/// <summary>
/// Folds a long into an int by XOR of its high and low 32-bit halves. For example,
/// 0x0000000500000003 gives 5 ^ 3 = 6.
/// </summary>
private static int HashLong(long value) {
int result = (int)(value >> 32) ^ (int)value;

return result;
}
/// <summary>
/// An empty value hashes to -1. A gh hashes through HashLong of its Q() value instead of its own
/// GetHashCode. Anything else defers to the stored object.
/// </summary>
public override int GetHashCode() {
int result = AS() ? -1 : storedValue is gh ? HashLong(((gh)storedValue).Q()) : storedValue.GetHashCode();

return result;
}
/// <summary>
/// Equality is defined through hX, so it follows hX's cross-type rules. For example, int 1 equals
/// string "1" once IntStringOps parses the string, and two empty values are equal.
/// </summary>
public virtual bool t(Mdy other, MFU options) {
bool result = hX(other, options) == 0;

return result;
}
public virtual bool AS() {
bool result = storedValue == null;

return result;
}
/// <summary>
/// Nulls are handled before dispatch. Two empty values compare 0, and a non-empty value against a
/// null or empty one gives int.MaxValue. An empty value against a non-empty one gives -2147483647,
/// which is int.MinValue + 1 and so can be negated without overflow. Otherwise the cell at [this
/// tag][other tag] decides. Any exception it throws, including InvalidCastException from an unbox,
/// is rethrown with both type names and the inner message.
/// </summary>
public virtual int hX(Mdy other, MFU options) {
try {
return other == null || other.AS() ? AS() ? 0 : int.MaxValue : AS() ? -2147483647 : operations[Ar()][other.Ar()].Compare(this, other, options);
} catch (System.Exception ex) {
string thisType = TypeName(this);
string otherType = TypeName(other);
// The message names the other operand's type first and this value's type second, with the inner
// message in brackets.
string message = "Cannot compare data type of " + otherType + " to " + thisType + " [" + ex.Message + "]";

throw new System.Exception(message, ex);
}
}
/// <summary>
/// Maps the exact runtime type to a tag. Boxed numerics match only their own type, so a boxed int
/// is x and never R. Null and any unlisted type, such as System.DateTime, char, sbyte or uint,
/// become O.
/// </summary>
private static Oc TypeOf(object value) {
if (value == null) {
return Oc.O;
} else if (value is long) {
return Oc.R;
} else if (value is int) {
return Oc.x;
} else if (value is double) {
return Oc.b;
} else if (value is float) {
return Oc.I;
} else if (value is bool) {
return Oc.F;
} else if (value is string) {
return Oc.g;
} else if (value is gh) {
return Oc.W;
} else if (value is short) {
return Oc.h;
} else if (value is byte) {
return Oc.a;
} else if (value is decimal) {
return Oc.q;
} else if (value is byte[]) {
return Oc.V;
} else if (value is SM) {
return Oc.e;
} else if (value is System.Guid) {
return Oc.D;
} else {
return Oc.O;
}
}
/// <summary>
/// Adds two values. If either is empty the result is a new Mdi wrapping null, otherwise it wraps
/// the cell's Add result. C# promotes byte and short arithmetic to int, so short 2 plus short 3
/// comes back as int 5. GenericOps and the time and GUID cells return null, and NoArithmeticOps
/// cells throw without being caught here.
/// </summary>
public static Mdy a(Mdy left, Mdy right, MFU options) {
Mdy result = left.AS() || right.AS() ? new Mdi((object)null) : new Mdi(operations[left.Ar()][right.Ar()].Add(left, right, options));

return result;
}
/// <summary>
/// Same empty rule as a. For dates, times, binary, GUIDs and GenericOps pairs, Subtract returns the
/// comparison result instead, so the new Mdi holds an int ordering value rather than a distance.
/// </summary>
public static Mdy m(Mdy left, Mdy right, MFU options) {
Mdy result = left.AS() || right.AS() ? new Mdi((object)null) : new Mdi(operations[left.Ar()][right.Ar()].Subtract(left, right, options));

return result;
}
/// <summary>
/// Divides by a long. Null, an empty value or a divisor of 0 returns MdA.a, as does any stored type
/// not tested below, such as string, bool or gh. Integral and floating types divide as double, so
/// int 7 over 2 gives 3.5 rather than 3.
/// </summary>
public static Mdy I(Mdy value, long divisor) {
if (value == null || value.AS() || divisor == 0L) {
return MdA.a;
}

object raw = value.Au();

if (raw is float) {
return new Mdi((object)((double)(float)raw / (double)divisor));
} else if (raw is double) {
return new Mdi((object)((double)raw / divisor));
} else if (raw is short) {
return new Mdi((object)((double)(short)raw / (double)divisor));
} else if (raw is int) {
return new Mdi((object)((double)(int)raw / (double)divisor));
} else if (raw is long) {
return new Mdi((object)((double)(long)raw / (double)divisor));
} else if (raw is byte) {
return new Mdi((object)((double)(byte)raw / (double)divisor));
} else if (raw is decimal) {
// Decimal stays decimal, so 1m over 3 gives 0.3333333333333333333333333333 at decimal's 28-digit
// precision instead of a double.
return new Mdi((object)((decimal)raw / (decimal)divisor));
} else {
return MdA.a;
}
}
/// <summary>
/// Maps a sqlType code to a shared default value of the matching type. s reads only its Ar() to
/// choose the conversion column, so code 11 gives IntValue and thus column 2. Codes 5, 6 and 17 all
/// give DateValue, 7 and 21 give DecimalValue. Any unlisted code gives NullValue, and for a value
/// tagged by TypeOf that column is GenericOps, which returns the value unchanged.
/// </summary>
public static Mdy p(int sqlType, MFU options) {
// Tested before the switch because the switch's case 2 would otherwise always return the byte
// default.
if (sqlType == 2 && options.Vr()) {
return DefaultValues.TimeValue;
}

switch (sqlType) {
case 2 :
return DefaultValues.ByteValue;
case 16 :
return DefaultValues.StringValue;
case 11 :
return DefaultValues.IntValue;
case 12 :
return DefaultValues.LongValue;
case 10 :
return DefaultValues.ShortValue;
case 3 :
return DefaultValues.BooleanValue;
case 15 :
return DefaultValues.FloatValue;
case 8 :
return DefaultValues.DoubleValue;
case 7 :
case 21 :
return DefaultValues.DecimalValue;
case 6 :
return DefaultValues.DateValue;
case 5 :
return DefaultValues.DateValue;
case 17 :
return DefaultValues.DateValue;
case 1 :
return DefaultValues.BinaryValue;
default :
return DefaultValues.NullValue;
}
}
/// <summary>
/// Converts value toward the type whose ordinal is targetType, through the cell [value's
/// tag][targetType]. Null or empty input is returned as is. Many cells return the same instance
/// unchanged, for example a long asked to become a short (LongShortOps), so the result can carry
/// the source tag. A targetType outside 0 to 13 throws IndexOutOfRangeException, which is wrapped
/// like any other failure.
/// </summary>
public static Mdy O(Mdy value, int targetType, int sqlType, MFU options) {
try {
return value == null || value.AS() ? value : operations[value.Ar()][targetType].ConvertTo(value, sqlType, options);
} catch (System.Exception ex) {
// Only the source value's type name appears in the message, together with the inner message in
// brackets.
string valueType = TypeName(value);
string message = "Cannot convert value of type " + valueType + " [" + ex.Message + "]";

throw new System.Exception(message, ex);
}
}
/// <summary>
/// Converts to the type p associates with sqlType. For example, string "42" with code 11 goes to
/// operations[6][2], StringIntOps, which parses it into int 42.
/// </summary>
public static Mdy s(Mdy value, int sqlType, MFU options) {
Mdy result = O(value, p(sqlType, options).Ar(), sqlType, options);

return result;
}

/// <summary>
/// Builds the dispatch table. Row i holds the cells for a left or source value tagged i, and column
/// j those for a right or target tag j. Both follow the Oc order byte, short, int, long, float,
/// double, string, bool, date, decimal, binary, time, Guid, other.
/// </summary>
static Mdg() {
// Shared fallback for every pair without its own class. That includes all date/numeric pairs,
// every pair with exactly one binary side, the whole O row and column, and bool against bool.
// GenericOps compares by CompareTo when the runtime types are assignable, so bool against bool
// orders false before true.
Operation generic = GenericOps.Instance;

operations = new Operation[][] {
new Operation[]{ByteOps.Instance, ByteShortOps.Instance, ByteIntOps.Instance, ByteLongOps.Instance, ByteFloatOps.Instance, ByteDoubleOps.Instance, ByteStringOps.Instance, ByteBooleanOps.Instance, generic, ByteDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{ShortByteOps.Instance, ShortOps.Instance, ShortIntOps.Instance, ShortLongOps.Instance, ShortFloatOps.Instance, ShortDoubleOps.Instance, ShortStringOps.Instance, ShortBooleanOps.Instance, generic, ShortDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{IntByteOps.Instance, IntShortOps.Instance, IntOps.Instance, IntLongOps.Instance, IntFloatOps.Instance, IntDoubleOps.Instance, IntStringOps.Instance, IntBooleanOps.Instance, generic, IntDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{LongByteOps.Instance, LongShortOps.Instance, LongIntOps.Instance, LongOps.Instance, LongFloatOps.Instance, LongDoubleOps.Instance, LongStringOps.Instance, LongBooleanOps.Instance, generic, LongDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{FloatByteOps.Instance, FloatShortOps.Instance, FloatIntOps.Instance, FloatLongOps.Instance, FloatOps.Instance, FloatDoubleOps.Instance, FloatStringOps.Instance, FloatBooleanOps.Instance, generic, FloatDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{DoubleByteOps.Instance, DoubleShortOps.Instance, DoubleIntOps.Instance, DoubleLongOps.Instance, DoubleFloatOps.Instance, DoubleOps.Instance, DoubleStringOps.Instance, DoubleBooleanOps.Instance, generic, DoubleDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{StringByteOps.Instance, StringShortOps.Instance, StringIntOps.Instance, StringLongOps.Instance, StringFloatOps.Instance, StringDoubleOps.Instance, StringOps.Instance, StringBooleanOps.Instance, StringDateOps.Instance, StringDecimalOps.Instance, generic, StringTimeOps.Instance, StringGuidOps.Instance, generic},
new Operation[]{BooleanByteOps.Instance, BooleanShortOps.Instance, BooleanIntOps.Instance, BooleanLongOps.Instance, BooleanFloatOps.Instance, BooleanDoubleOps.Instance, BooleanStringOps.Instance, generic, generic, BooleanDecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{generic, generic, generic, generic, generic, generic, DateStringOps.Instance, generic, DateOps.Instance, generic, generic, DateTimeOps.Instance, generic, generic},
new Operation[]{DecimalByteOps.Instance, DecimalShortOps.Instance, DecimalIntOps.Instance, DecimalLongOps.Instance, DecimalFloatOps.Instance, DecimalDoubleOps.Instance, DecimalStringOps.Instance, DecimalBooleanOps.Instance, generic, DecimalOps.Instance, generic, generic, generic, generic},
new Operation[]{generic, generic, generic, generic, generic, generic, generic, generic, generic, generic, BinaryOps.Instance, generic, generic, generic},
new Operation[]{generic, generic, generic, generic, generic, generic, TimeStringOps.Instance, generic, TimeDateOps.Instance, generic, generic, TimeOps.Instance, generic, generic},
new Operation[]{generic, generic, generic, generic, generic, generic, GuidStringOps.Instance, generic, generic, generic, generic, generic, GuidOps.Instance, generic},
new Operation[]{generic, generic, generic, generic, generic, generic, generic, generic, generic, generic, generic, generic, generic, generic}
};
}


/// <summary>
/// Contract for one ordered pair of tags. Add and Subtract return a raw object that a and m wrap.
/// Compare returns a value whose sign gives the order, and ConvertTo turns a value of the row type
/// into the column type. Implementations unbox operands with casts fixed to their row and column
/// types.
/// </summary>
private abstract class Operation {
public abstract object Add(Mdy left, Mdy right, MFU options);
public abstract object Subtract(Mdy left, Mdy right, MFU options);
public abstract int Compare(Mdy left, Mdy right, MFU options);
public abstract Mdy ConvertTo(Mdy value, int sqlType, MFU options);
}


/// <summary>
/// Fallback cell and base of the date, binary and GUID cells. Add returns null, Subtract equals the
/// comparison, and ConvertTo returns the value unchanged.
/// </summary>
private class GenericOps : Operation {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
/// <summary>
/// Throws "Impossible to cast" unless one runtime type is assignable from the other. Same-type
/// values pass, while byte against gh fails. Values that pass are compared with
/// IComparable.CompareTo. Values that are not IComparable are ordered by the difference of their
/// hash codes, so two distinct objects with equal hash codes compare as 0.
/// </summary>
private int CompareObjects(Mdy left, Mdy right) {
object leftValue = left.Au();
object rightValue = right.Au();

if (!(leftValue.GetType().IsAssignableFrom(rightValue.GetType()) || rightValue.GetType().IsAssignableFrom(leftValue.GetType()))) {
string leftType = TypeName(left);
string rightType = TypeName(right);

throw new System.Exception("Impossible to cast type of " + leftType + " to " + rightType + " for value '" + leftValue.ToString() + "'");
}

if (leftValue is System.IComparable && rightValue is System.IComparable) {
return ((System.IComparable)leftValue).CompareTo(rightValue);
} else {
return leftValue.GetHashCode() - rightValue.GetHashCode();
}
}
/// <summary>
/// Boxes the comparison result, so m on such a pair yields an int rather than a difference of
/// values.
/// </summary>
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = CompareObjects(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = CompareObjects(left, right);

return result;
}
/// <summary>
/// Returns the same instance, so conversions routed here leave the type tag unchanged.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static GenericOps Instance = new GenericOps();
}


/// <summary>
/// Compares two gh values by their Q() numbers, and options.Vw() switches to whole-day granularity.
/// Also the base of the two string/date cells, which share ParseDate and CompareDates.
/// </summary>
private class DateOps : GenericOps {
/// <summary>
/// 864,000,000,000 = 24 × 3600 × 10,000,000, the number of 100-nanosecond ticks in a day.
/// </summary>
private static long TicksPerDay = 864000000000L;
/// <summary>
/// With dateOnly set, both Q() values are truncated down to a multiple of TicksPerDay before the
/// test. So 864,000,000,005 and 864,000,000,009 both become 864,000,000,000 and compare 0. The
/// result is always -1, 0 or 1.
/// </summary>
protected int CompareDates(gh left, gh right, bool dateOnly) {
long leftTicks = left.Q();
long rightTicks = right.Q();

if (dateOnly) {
leftTicks -= leftTicks % TicksPerDay;
rightTicks -= rightTicks % TicksPerDay;
}

return leftTicks == rightTicks ? 0 : leftTicks > rightTicks ? 1 : -1;
}
/// <summary>
/// Delegates to Compare, so m on two dates yields -1, 0 or 1 rather than a duration.
/// </summary>
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
/// <summary>
/// Reads the value as text through Convert.ToString and parses it with the object from
/// options.Az(true). It calls th(text) when options.Vw() is true, otherwise t(text, sqlType, 0)
/// cast to gh. A null parse result throws "Wrong date/time/timestamp literal.", and a non-null
/// result of another type throws InvalidCastException at the cast.
/// </summary>
protected gh ParseDate(Mdy value, int sqlType, MFU options) {
object raw = value.Au();
string text = System.Convert.ToString(raw);
gh result = options.Vw() ? options.Az(true).th(text) : (gh)options.Az(true).t(text, sqlType, 0);

if (result == null) {
throw new System.Exception("Wrong date/time/timestamp literal.");
}

return result;
}
/// <summary>
/// Both operands must already hold gh values. options.Vw() decides whether the part of Q() below
/// one day is ignored.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
gh leftDate = (gh)left.Au();
gh rightDate = (gh)right.Au();
int result = CompareDates(leftDate, rightDate, options.Vw());

return result;
}
public static new DateOps Instance = new DateOps();
}


/// <summary>
/// String on the left, date on the right. The string is parsed using the date operand's Ah() as the
/// sqlType and handed to left.Ky before the comparison, which uses the same whole-day rule.
/// </summary>
private sealed class StringDateOps : DateOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
gh leftDate = ParseDate(left, right.Ah(), options);
gh rightDate = (gh)right.Au();

left.Ky(leftDate);

int result = CompareDates(leftDate, rightDate, options.Vw());

return result;
}
/// <summary>
/// Turns a string into a new value holding the parsed gh. Here the caller's sqlType drives the
/// parse, not an operand's Ah().
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseDate(value, sqlType, options));

return result;
}
public static new StringDateOps Instance = new StringDateOps();
}


/// <summary>
/// Date on the left, string on the right. The right operand is parsed with left.Ah() and handed to
/// right.Ky. DateOps has no string-first Compare to reuse, so this cell does not swap and negate.
/// </summary>
private sealed class DateStringOps : DateOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
gh leftDate = (gh)left.Au();
gh rightDate = ParseDate(right, left.Ah(), options);

right.Ky(rightDate);

int result = CompareDates(leftDate, rightDate, options.Vw());

return result;
}
/// <summary>
/// A date asked to become a string is returned unchanged and keeps its date tag.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new DateStringOps Instance = new DateStringOps();
}


/// <summary>
/// Both operands are strings: Add concatenates and Compare follows the options.
/// </summary>
private sealed class StringOps : GenericOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (string)left.Au() + (string)right.Au();

return result;
}
/// <summary>
/// options.Vf() chooses between MAh.I and MAh.Q, and both receive the raw stored strings.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = options.Vf() ? MAh.I((string)left.Au(), (string)right.Au()) : MAh.Q((string)left.Au(), (string)right.Au());

return result;
}
/// <summary>
/// Builds a new value from Convert.ToString of the stored text. The text is lowercased with the
/// current culture when options.Vf() is true, otherwise kept as is.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
string text = System.Convert.ToString(value.Au());
Mdy result = new Mdi((object)(options.Vf() ? text.ToLower() : text));

return result;
}
public static new StringOps Instance = new StringOps();
}


/// <summary>
/// Short on the left, float on the right. The short is widened to float for every operation, so Add
/// and Subtract return boxed floats.
/// </summary>
private class ShortFloatOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (short)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
/// <summary>
/// Uses == and &gt; instead of a subtraction, so the result is -1, 0 or 1. If the float is NaN
/// neither test holds and the result is -1.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (short)left.Au();
float rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
/// <summary>
/// Short to float is exact, because every short fits in a float's 24-bit significand.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(float)(short)value.Au());

return result;
}
public static ShortFloatOps Instance = new ShortFloatOps();
}


/// <summary>
/// Int on the left, float on the right, with the int widened to float. That can round: 16,777,217
/// becomes 16,777,216f and then compares equal to float 16,777,216.
/// </summary>
private class IntFloatOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (int)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (int)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
/// <summary>
/// Same three-way rule and NaN outcome as in ShortFloatOps, applied after the possibly rounding
/// widening.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (int)left.Au();
float rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
/// <summary>
/// Produces a float-tagged copy, with the rounding described above for ints beyond 2^24 in
/// magnitude.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(float)(int)value.Au());

return result;
}
public static IntFloatOps Instance = new IntFloatOps();
}


/// <summary>
/// Short on the left, double on the right. Widening is exact for every short, and a NaN double
/// makes Compare return -1.
/// </summary>
private class ShortDoubleOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (short)left.Au() - (double)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + (double)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (short)left.Au();
double rightValue = (double)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(double)(short)value.Au());

return result;
}
public static ShortDoubleOps Instance = new ShortDoubleOps();
}


/// <summary>
/// Int on the left, double on the right. Int to double is exact for every int, so only a NaN double
/// makes Compare deviate, returning -1.
/// </summary>
private class IntDoubleOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (int)left.Au() - (double)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (int)left.Au() + (double)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (int)left.Au();
double rightValue = (double)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(double)(int)value.Au());

return result;
}
public static IntDoubleOps Instance = new IntDoubleOps();
}


/// <summary>
/// Base for pairs that can be compared and converted but not added or subtracted. Both arithmetic
/// methods throw a "Cannot cast data type" exception that names both types and the left value, so
/// the return null after each call is never reached.
/// </summary>
private abstract class NoArithmeticOps : Operation {
/// <summary>
/// The message quotes left.Au().ToString(), so through StringBooleanOps it shows the string that
/// failed to parse.
/// </summary>
private void ThrowCastError(Mdy left, Mdy right) {
string leftType = TypeName(left);
string rightType = TypeName(right);

throw new System.Exception("Cannot cast data type of " + leftType + " to " + rightType + " for value '" + left.Au().ToString() + "'");
}
public override object Add(Mdy left, Mdy right, MFU options) {
ThrowCastError(left, right);

return null;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
ThrowCastError(left, right);

return null;
}
}


/// <summary>
/// Short on the left, bool on the right. Compare counts any non-zero short as 1 and true as 1 and
/// returns the difference of the flags. So short 5 equals true and short 0 is below true.
/// </summary>
private class ShortBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (short)left.Au() == 0 ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
/// <summary>
/// Only exactly 1 converts to true. Any other short, including 5 or -1, converts to false even
/// though Compare counts it as 1.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((short)value.Au() == 1));

return result;
}
public static ShortBooleanOps Instance = new ShortBooleanOps();
}


/// <summary>
/// Int on the left, bool on the right, with the same rules as ShortBooleanOps: any non-zero int
/// compares as 1, and only 1 converts to true.
/// </summary>
private class IntBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (int)left.Au() == 0 ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((int)value.Au() == 1));

return result;
}
public static IntBooleanOps Instance = new IntBooleanOps();
}


/// <summary>
/// Bool on the left, short on the right. Compare swaps the operands so the short-first logic
/// applies, then negates: true against short 0 gives -(0 - 1) = 1.
/// </summary>
private sealed class BooleanShortOps : ShortBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
/// <summary>
/// A bool asked to become a short is returned unchanged and keeps its bool tag. The inherited Add
/// and Subtract still throw.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanShortOps Instance = new BooleanShortOps();
}


/// <summary>
/// Bool on the left, int on the right. It swaps and negates IntBooleanOps, and a bool asked to
/// become an int comes back unchanged.
/// </summary>
private sealed class BooleanIntOps : IntBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanIntOps Instance = new BooleanIntOps();
}


/// <summary>
/// Long on the left, bool on the right. Any non-zero long compares as 1, while only 1L converts to
/// true.
/// </summary>
private class LongBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (long)left.Au() == 0L ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((long)value.Au() == 1L));

return result;
}
public static LongBooleanOps Instance = new LongBooleanOps();
}


/// <summary>
/// Bool on the left, long on the right. It swaps and negates LongBooleanOps, and conversion returns
/// the bool unchanged.
/// </summary>
private sealed class BooleanLongOps : LongBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanLongOps Instance = new BooleanLongOps();
}


/// <summary>
/// Float on the left, bool on the right. Every float other than 0, NaN included, counts as 1,
/// because NaN == 0f is false. Only exactly 1f converts to true.
/// </summary>
private class FloatBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (float)left.Au() == 0f ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((float)value.Au() == 1f));

return result;
}
public static FloatBooleanOps Instance = new FloatBooleanOps();
}


/// <summary>
/// Bool on the left, float on the right. It swaps and negates FloatBooleanOps, and conversion
/// returns the bool unchanged.
/// </summary>
private sealed class BooleanFloatOps : FloatBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanFloatOps Instance = new BooleanFloatOps();
}


/// <summary>
/// Double on the left, bool on the right. Any double other than 0, NaN included, counts as 1, and
/// only exactly 1d converts to true.
/// </summary>
private class DoubleBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (double)left.Au() == 0d ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((double)value.Au() == 1d));

return result;
}
public static DoubleBooleanOps Instance = new DoubleBooleanOps();
}


/// <summary>
/// Bool on the left, double on the right. It swaps and negates DoubleBooleanOps, and conversion
/// returns the bool unchanged.
/// </summary>
private sealed class BooleanDoubleOps : DoubleBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanDoubleOps Instance = new BooleanDoubleOps();
}


/// <summary>
/// String on the left, bool on the right. The string must spell a boolean, or every operation
/// throws.
/// </summary>
private class StringBooleanOps : NoArithmeticOps {
/// <summary>
/// Accepts "true", "t" or "1" as true and "false", "f" or "0" as false, each tested through MAh.H.
/// Any other text reaches base.Subtract, which is NoArithmeticOps.Subtract and throws the cast
/// error, so the method returns only for recognized text. The right parameter is used only in that
/// error message.
/// </summary>
private bool ParseBoolean(Mdy left, Mdy right, MFU options) {
string text = (string)left.Au();
bool isTrue = MAh.H(text, "true") || MAh.H(text, "t") || MAh.H(text, "1");

if (!isTrue) {
bool isFalse = MAh.H(text, "false") || MAh.H(text, "f") || MAh.H(text, "0");

if (!isFalse) {
base.Subtract(left, right, options);
}
}

return isTrue;
}
/// <summary>
/// Hands the parsed bool to left.Ky, then compares 0/1 flags. For example, "t" against false gives
/// 1 - 0 = 1.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
bool parsed = ParseBoolean(left, right, options);

left.Ky((object)parsed);

int leftFlag = parsed ? 1 : 0;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
/// <summary>
/// Passes value as both operands, so the error for an unrecognized string names the string type on
/// both sides.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseBoolean(value, value, options));

return result;
}
public static StringBooleanOps Instance = new StringBooleanOps();
}


/// <summary>
/// Bool on the left, string on the right. Compare swaps so the base parses the right-hand string,
/// then negates. A bool asked to become a string is returned unchanged.
/// </summary>
private sealed class BooleanStringOps : StringBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanStringOps Instance = new BooleanStringOps();
}


/// <summary>
/// Short on the left, string on the right. The string is parsed as a short on every call rather
/// than once.
/// </summary>
private class ShortStringOps : Operation {
/// <summary>
/// Short minus short is promoted to int and stays within ±65,535, so it also serves directly as
/// Compare's result.
/// </summary>
private int Difference(Mdy left, Mdy right) {
int result = (short)left.Au() - ParseShort(right);

return result;
}
/// <summary>
/// Parses the value's ToString() with short.Parse, which uses the current culture and the default
/// integer style, then passes the short to value.Ky. Failures such as "abc" or "40000" are rethrown
/// with the text and the type in the message, and the original exception is not attached as inner.
/// </summary>
protected short ParseShort(Mdy value) {
try {
short result = short.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Error parsing '" + value.Au() + "' as short: " + ex.Message);
}
}
/// <summary>
/// In C#, short plus short yields int, so the boxed sum is an int.
/// </summary>
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + ParseShort(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
/// <summary>
/// A short asked to become a string is returned unchanged with its short tag.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
/// <summary>
/// Returns the plain difference, so the magnitude can exceed 1. Only the sign carries the order.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = Difference(left, right);

return result;
}
public static ShortStringOps Instance = new ShortStringOps();
}


/// <summary>
/// Int on the left, string on the right. The string is parsed with int.Parse on each call, and the
/// parse error names the text and the integer type.
/// </summary>
private class IntStringOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (int)left.Au() - ParseInt(right);

return result;
}
protected int ParseInt(Mdy value) {
try {
int result = int.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Error parsing '" + value.Au() + "' as integer: " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (int)left.Au() + ParseInt(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
/// <summary>
/// Compares with == and &gt; rather than using Difference, so the result stays -1, 0 or 1.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftValue = (int)left.Au();
int rightValue = ParseInt(right);

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public static IntStringOps Instance = new IntStringOps();
}


/// <summary>
/// String on the left, short on the right. It reuses ShortStringOps with the operands swapped, so
/// the left string is the one parsed.
/// </summary>
private sealed class StringShortOps : ShortStringOps {
/// <summary>
/// Addition is commutative, so swapping the operands alone gives the same int sum.
/// </summary>
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
/// <summary>
/// Built from base.Compare, which for this pair is the same int difference as base.Subtract. For
/// example, "10" minus short 3 gives -(3 - 10) = 7.
/// </summary>
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -base.Compare(right, left, options);

return result;
}
/// <summary>
/// Parses the string into a new short-tagged value. Failures throw the short parse error.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseShort(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringShortOps Instance = new StringShortOps();
}


/// <summary>
/// String on the left, int on the right. It reuses IntStringOps with the operands swapped and
/// negates Subtract and Compare.
/// </summary>
private sealed class StringIntOps : IntStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
/// <summary>
/// Negating right minus left restores left minus right. For example, "10" minus int 3 gives -(3 -
/// 10) = 7.
/// </summary>
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(int)base.Subtract(right, left, options);

return result;
}
/// <summary>
/// Parses the string into a new int-tagged value. Text that is not an int throws the integer parse
/// error.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseInt(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringIntOps Instance = new StringIntOps();
}


/// <summary>
/// Long on the left, string on the right. The string is parsed with long.Parse, and the result is
/// handed to Ky.
/// </summary>
private class LongStringOps : Operation {
private long Difference(Mdy left, Mdy right) {
long result = (long)left.Au() - ParseLong(right);

return result;
}
protected long ParseLong(Mdy value) {
try {
long result = long.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Error parsing '" + value.Au() + "' as long: " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (long)left.Au() + ParseLong(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
long leftValue = (long)left.Au();
long rightValue = ParseLong(right);

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public static LongStringOps Instance = new LongStringOps();
}


/// <summary>
/// String on the left, long on the right. It swaps and negates LongStringOps, and ConvertTo parses
/// the string into a long.
/// </summary>
private sealed class StringLongOps : LongStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(long)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseLong(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringLongOps Instance = new StringLongOps();
}


/// <summary>
/// Float on the left, string on the right. float.Parse follows the current culture, so that culture
/// decides the accepted decimal separator.
/// </summary>
private class FloatStringOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (float)left.Au() - ParseFloat(right);

return result;
}
protected float ParseFloat(Mdy value) {
try {
float result = float.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Error parsing '" + value.Au() + "' as float: " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (float)left.Au() + ParseFloat(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
/// <summary>
/// NaN on the left, or a parsed "NaN" on the right, fails both tests and gives -1.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (float)left.Au();
float rightValue = ParseFloat(right);

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public static FloatStringOps Instance = new FloatStringOps();
}


/// <summary>
/// String on the left, float on the right. It swaps and negates FloatStringOps, and ConvertTo
/// parses the string into a float.
/// </summary>
private sealed class StringFloatOps : FloatStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(float)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseFloat(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringFloatOps Instance = new StringFloatOps();
}


/// <summary>
/// Double on the left, string on the right. double.Parse uses the current culture, and the parsed
/// double is handed to Ky.
/// </summary>
private class DoubleStringOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (double)left.Au() - ParseDouble(right);

return result;
}
protected double ParseDouble(Mdy value) {
try {
double result = double.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Error parsing '" + value.Au() + "' as double: " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (double)left.Au() + ParseDouble(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (double)left.Au();
double rightValue = ParseDouble(right);

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public static DoubleStringOps Instance = new DoubleStringOps();
}


/// <summary>
/// String on the left, double on the right. It swaps and negates DoubleStringOps, and ConvertTo
/// parses the string into a double.
/// </summary>
private sealed class StringDoubleOps : DoubleStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseDouble(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringDoubleOps Instance = new StringDoubleOps();
}


/// <summary>
/// Long on the left, float on the right. The long is widened to float, so magnitudes beyond 2^24
/// may round: 16,777,217L becomes 16,777,216f.
/// </summary>
private class LongFloatOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (long)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (long)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (long)left.Au();
float rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(float)(long)value.Au());

return result;
}
public static LongFloatOps Instance = new LongFloatOps();
}


/// <summary>
/// Long on the left, double on the right. Widening rounds beyond 2^53, so 9,007,199,254,740,993L
/// compares equal to double 9,007,199,254,740,992.
/// </summary>
private class LongDoubleOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (long)left.Au() - (double)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (long)left.Au() + (double)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (long)left.Au();
double rightValue = (double)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(double)(long)value.Au());

return result;
}
public static LongDoubleOps Instance = new LongDoubleOps();
}


/// <summary>
/// Both operands are shorts. Add returns an int, and Compare returns the raw difference, which
/// cannot exceed ±65,535.
/// </summary>
private sealed class ShortOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (short)left.Au() - (short)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + (short)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static ShortOps Instance = new ShortOps();
}


/// <summary>
/// Both operands are ints. Compare uses == and &gt; and always gives -1, 0 or 1.
/// </summary>
private sealed class IntOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (int)left.Au() - (int)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (int)left.Au() + (int)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftValue = (int)left.Au();
int rightValue = (int)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static IntOps Instance = new IntOps();
}


/// <summary>
/// Short on the left, int on the right, with the short widened to int. ConvertTo produces an
/// int-tagged copy.
/// </summary>
private class ShortIntOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (short)left.Au() - (int)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + (int)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftValue = (short)left.Au();
int rightValue = (int)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(int)(short)value.Au());

return result;
}
public static ShortIntOps Instance = new ShortIntOps();
}


/// <summary>
/// Short on the left, long on the right, with the short widened to long. ConvertTo produces a
/// long-tagged copy.
/// </summary>
private class ShortLongOps : Operation {
private long Difference(Mdy left, Mdy right) {
long result = (short)left.Au() - (long)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (short)left.Au() + (long)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
long leftValue = (short)left.Au();
long rightValue = (long)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(long)(short)value.Au());

return result;
}
public static ShortLongOps Instance = new ShortLongOps();
}


/// <summary>
/// Int on the left, short on the right. It swaps and negates ShortIntOps, and ConvertTo leaves the
/// int unchanged, so no narrowing to short happens here.
/// </summary>
private sealed class IntShortOps : ShortIntOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(int)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new IntShortOps Instance = new IntShortOps();
}


/// <summary>
/// Int on the left, long on the right, with the int widened to long. ConvertTo produces a
/// long-tagged copy.
/// </summary>
private class IntLongOps : Operation {
private long Difference(Mdy left, Mdy right) {
long result = (int)left.Au() - (long)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (int)left.Au() + (long)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
long leftValue = (int)left.Au();
long rightValue = (long)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(long)(int)value.Au());

return result;
}
public static IntLongOps Instance = new IntLongOps();
}


/// <summary>
/// Long on the left, short on the right. It swaps and negates ShortLongOps, and a long asked to
/// become a short is returned unchanged.
/// </summary>
private sealed class LongShortOps : ShortLongOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(long)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new LongShortOps Instance = new LongShortOps();
}


/// <summary>
/// Long on the left, int on the right. It swaps and negates IntLongOps, and a long asked to become
/// an int is returned unchanged.
/// </summary>
private sealed class LongIntOps : IntLongOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(long)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new LongIntOps Instance = new LongIntOps();
}


/// <summary>
/// Both operands are longs. Compare uses == and &gt; and always gives -1, 0 or 1.
/// </summary>
private sealed class LongOps : Operation {
private long Difference(Mdy left, Mdy right) {
long result = (long)left.Au() - (long)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (long)left.Au() + (long)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
long leftValue = (long)left.Au();
long rightValue = (long)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static LongOps Instance = new LongOps();
}


/// <summary>
/// Float on the left, short on the right. It swaps and negates ShortFloatOps, and a float asked to
/// become a short is returned unchanged.
/// </summary>
private sealed class FloatShortOps : ShortFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(float)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new FloatShortOps Instance = new FloatShortOps();
}


/// <summary>
/// Float on the left, int on the right. It swaps and negates IntFloatOps, keeping its rounding of
/// large ints, and conversion returns the float unchanged.
/// </summary>
private sealed class FloatIntOps : IntFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(float)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new FloatIntOps Instance = new FloatIntOps();
}


/// <summary>
/// Double on the left, short on the right. It swaps and negates ShortDoubleOps, and conversion
/// returns the double unchanged.
/// </summary>
private sealed class DoubleShortOps : ShortDoubleOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new DoubleShortOps Instance = new DoubleShortOps();
}


/// <summary>
/// Double on the left, int on the right. It swaps and negates IntDoubleOps, and conversion returns
/// the double unchanged.
/// </summary>
private sealed class DoubleIntOps : IntDoubleOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new DoubleIntOps Instance = new DoubleIntOps();
}


/// <summary>
/// Float on the left, long on the right. It swaps and negates LongFloatOps, and conversion returns
/// the float unchanged.
/// </summary>
private sealed class FloatLongOps : LongFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(float)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new FloatLongOps Instance = new FloatLongOps();
}


/// <summary>
/// Double on the left, long on the right. It swaps and negates LongDoubleOps, and conversion
/// returns the double unchanged.
/// </summary>
private sealed class DoubleLongOps : LongDoubleOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new DoubleLongOps Instance = new DoubleLongOps();
}


/// <summary>
/// Both operands are floats. NaN on either side makes Compare return -1, so t never finds a NaN
/// equal to itself.
/// </summary>
private sealed class FloatOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (float)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (float)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (float)left.Au();
float rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static FloatOps Instance = new FloatOps();
}


/// <summary>
/// Double on the left, float on the right, with the float widened to double. The widening is exact,
/// but 0.1f becomes 0.100000001490116..., so it is not equal to double 0.1.
/// </summary>
private class DoubleFloatOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (double)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (double)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (double)left.Au();
double rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static DoubleFloatOps Instance = new DoubleFloatOps();
}


/// <summary>
/// Float on the left, double on the right. It swaps and negates DoubleFloatOps, and ConvertTo
/// widens the float to a double-tagged copy.
/// </summary>
private sealed class FloatDoubleOps : DoubleFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(double)(float)value.Au());

return result;
}
public static new FloatDoubleOps Instance = new FloatDoubleOps();
}


/// <summary>
/// Both operands are doubles, with the same three-way Compare and NaN outcome as the float cells.
/// </summary>
private sealed class DoubleOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (double)left.Au() - (double)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (double)left.Au() + (double)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (double)left.Au();
double rightValue = (double)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static DoubleOps Instance = new DoubleOps();
}


/// <summary>
/// Both operands are decimals. Add and Subtract throw OverflowException beyond decimal's range of
/// about ±7.9e28, and a and m do not catch it.
/// </summary>
private class DecimalOps : Operation {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + (decimal)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - (decimal)right.Au();

return result;
}
/// <summary>
/// decimal.CompareTo ignores scale, so 1.0m and 1.00m compare 0.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = (decimal)right.Au();
int result = leftValue.CompareTo(rightValue);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static DecimalOps Instance = new DecimalOps();
}


/// <summary>
/// Decimal on the left, long on the right. Every long converts to decimal exactly before the
/// operation.
/// </summary>
private class DecimalLongOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((long)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((long)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((long)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalLongOps Instance = new DecimalLongOps();
}


/// <summary>
/// Long on the left, decimal on the right. It swaps and negates DecimalLongOps, and ConvertTo
/// builds a decimal-tagged copy of the long.
/// </summary>
private sealed class LongDecimalOps : DecimalLongOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)new decimal((long)value.Au()));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new LongDecimalOps Instance = new LongDecimalOps();
}


/// <summary>
/// Decimal on the left, short on the right. The (int) cast routes the short through the
/// Decimal(int) constructor, which is exact.
/// </summary>
private class DecimalShortOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((int)(short)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((int)(short)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((int)(short)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalShortOps Instance = new DecimalShortOps();
}


/// <summary>
/// Decimal on the left, int on the right. The int converts to decimal exactly.
/// </summary>
private class DecimalIntOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((int)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((int)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((int)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalIntOps Instance = new DecimalIntOps();
}


/// <summary>
/// Short on the left, decimal on the right. It swaps and negates DecimalShortOps, and ConvertTo
/// builds a decimal from the short.
/// </summary>
private sealed class ShortDecimalOps : DecimalShortOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)new decimal((int)(short)value.Au()));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new ShortDecimalOps Instance = new ShortDecimalOps();
}


/// <summary>
/// Int on the left, decimal on the right. It swaps and negates DecimalIntOps, and ConvertTo builds
/// a decimal from the int.
/// </summary>
private sealed class IntDecimalOps : DecimalIntOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)new decimal((int)value.Au()));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new IntDecimalOps Instance = new IntDecimalOps();
}


/// <summary>
/// Decimal on the left, float on the right. new decimal(float) throws OverflowException for NaN,
/// infinities or magnitudes beyond decimal's range, and inside hX that surfaces as the wrapped
/// comparison error.
/// </summary>
private class DecimalFloatOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((float)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((float)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((float)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalFloatOps Instance = new DecimalFloatOps();
}


/// <summary>
/// Float on the left, decimal on the right. It swaps and negates DecimalFloatOps, and ConvertTo
/// hits the same OverflowException for NaN or infinite floats.
/// </summary>
private sealed class FloatDecimalOps : DecimalFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)new decimal((float)value.Au()));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new FloatDecimalOps Instance = new FloatDecimalOps();
}


/// <summary>
/// Decimal on the left, double on the right. new decimal(double) throws OverflowException for NaN,
/// infinities and out-of-range magnitudes.
/// </summary>
private class DecimalDoubleOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((double)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((double)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((double)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalDoubleOps Instance = new DecimalDoubleOps();
}


/// <summary>
/// Double on the left, decimal on the right. It swaps and negates DecimalDoubleOps, and ConvertTo
/// builds a decimal from the double, with the same overflow cases.
/// </summary>
private sealed class DoubleDecimalOps : DecimalDoubleOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)new decimal((double)value.Au()));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new DoubleDecimalOps Instance = new DoubleDecimalOps();
}


private class DecimalStringOps : DecimalOps {
/// <summary>
/// Parses with decimal.Parse under the current culture and hands the decimal to Ky. Failures are
/// rethrown as "Parsing error" plus the inner message, without the text that was parsed.
/// </summary>
protected decimal ParseDecimal(Mdy value) {
try {
decimal result = decimal.Parse(value.Au().ToString());

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Parsing error " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + ParseDecimal(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - ParseDecimal(right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = ParseDecimal(right);
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalStringOps Instance = new DecimalStringOps();
}


/// <summary>
/// String on the left, decimal on the right. It swaps and negates DecimalStringOps, and ConvertTo
/// parses the string into a decimal.
/// </summary>
private sealed class StringDecimalOps : DecimalStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseDecimal(value));

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new StringDecimalOps Instance = new StringDecimalOps();
}


/// <summary>
/// Decimal on the left, bool on the right. Compare tests the decimal against 1 for true and 0 for
/// false, so decimal 2 is greater than true, whereas ShortBooleanOps counts short 2 as equal to
/// true.
/// </summary>
private class DecimalBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = (bool)right.Au() ? new decimal(1) : new decimal(0);
int result = leftValue.CompareTo(rightValue);

return result;
}
/// <summary>
/// True only when the decimal equals 1 with scale ignored, so 1.00m converts to true and 2m to
/// false.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
bool isTrue = decimal.Compare((decimal)value.Au(), new decimal(1)) == 0;
Mdy result = new Mdi((object)isTrue);

return result;
}
public static DecimalBooleanOps Instance = new DecimalBooleanOps();
}


/// <summary>
/// Bool on the left, decimal on the right. It swaps and negates DecimalBooleanOps, and a bool asked
/// to become a decimal is returned unchanged.
/// </summary>
private sealed class BooleanDecimalOps : DecimalBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanDecimalOps Instance = new BooleanDecimalOps();
}


/// <summary>
/// Both operands are bytes. Arithmetic promotes to int, and Compare returns the difference, which
/// lies between -255 and 255.
/// </summary>
private sealed class ByteOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (byte)left.Au() - (byte)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (byte)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static ByteOps Instance = new ByteOps();
}


/// <summary>
/// Byte on the left, short on the right. Results are ints, and Compare returns the plain
/// difference, which always fits in an int.
/// </summary>
private class ByteShortOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (byte)left.Au() - (short)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (short)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(short)(byte)value.Au());

return result;
}
public static ByteShortOps Instance = new ByteShortOps();
}


/// <summary>
/// Byte on the left, int on the right. Compare uses == and &gt;, giving -1, 0 or 1, and ConvertTo
/// widens to an int-tagged copy.
/// </summary>
private class ByteIntOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (byte)left.Au() - (int)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (int)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftValue = (byte)left.Au();
int rightValue = (int)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(int)(byte)value.Au());

return result;
}
public static ByteIntOps Instance = new ByteIntOps();
}


/// <summary>
/// Byte on the left, long on the right, with the byte widened to long. ConvertTo produces a
/// long-tagged copy.
/// </summary>
private class ByteLongOps : Operation {
private long Difference(Mdy left, Mdy right) {
long result = (byte)left.Au() - (long)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (long)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
long leftValue = (byte)left.Au();
long rightValue = (long)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(long)(byte)value.Au());

return result;
}
public static ByteLongOps Instance = new ByteLongOps();
}


/// <summary>
/// Byte on the left, float on the right. Widening is exact, and NaN makes Compare return -1.
/// </summary>
private class ByteFloatOps : Operation {
private float Difference(Mdy left, Mdy right) {
float result = (byte)left.Au() - (float)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (float)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
float leftValue = (byte)left.Au();
float rightValue = (float)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(float)(byte)value.Au());

return result;
}
public static ByteFloatOps Instance = new ByteFloatOps();
}


/// <summary>
/// Byte on the left, double on the right. Widening is exact, and NaN makes Compare return -1.
/// </summary>
private class ByteDoubleOps : Operation {
private double Difference(Mdy left, Mdy right) {
double result = (byte)left.Au() - (double)right.Au();

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + (double)right.Au();

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
double leftValue = (byte)left.Au();
double rightValue = (double)right.Au();

return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)(double)(byte)value.Au());

return result;
}
public static ByteDoubleOps Instance = new ByteDoubleOps();
}


/// <summary>
/// Short on the left, byte on the right. It swaps and negates ByteShortOps, and conversion returns
/// the short unchanged.
/// </summary>
private sealed class ShortByteOps : ByteShortOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(int)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new ShortByteOps Instance = new ShortByteOps();
}


/// <summary>
/// Int on the left, byte on the right. It swaps and negates ByteIntOps, and conversion returns the
/// int unchanged.
/// </summary>
private sealed class IntByteOps : ByteIntOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(int)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new IntByteOps Instance = new IntByteOps();
}


/// <summary>
/// Long on the left, byte on the right. It swaps and negates ByteLongOps, and conversion returns
/// the long unchanged.
/// </summary>
private sealed class LongByteOps : ByteLongOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(long)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new LongByteOps Instance = new LongByteOps();
}


/// <summary>
/// Float on the left, byte on the right. It swaps and negates ByteFloatOps, and conversion returns
/// the float unchanged.
/// </summary>
private sealed class FloatByteOps : ByteFloatOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(float)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new FloatByteOps Instance = new FloatByteOps();
}


/// <summary>
/// Double on the left, byte on the right. It swaps and negates ByteDoubleOps, and conversion
/// returns the double unchanged.
/// </summary>
private sealed class DoubleByteOps : ByteDoubleOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(double)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new DoubleByteOps Instance = new DoubleByteOps();
}


/// <summary>
/// Decimal on the left, byte on the right. The byte goes through the Decimal(int) constructor
/// exactly.
/// </summary>
private class DecimalByteOps : DecimalOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() + new decimal((int)(byte)right.Au());

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = (decimal)left.Au() - new decimal((int)(byte)right.Au());

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
decimal leftValue = (decimal)left.Au();
decimal rightValue = new decimal((int)(byte)right.Au());
int result = leftValue.CompareTo(rightValue);

return result;
}
public static new DecimalByteOps Instance = new DecimalByteOps();
}


/// <summary>
/// Byte on the left, decimal on the right. It swaps and negates DecimalByteOps, and ConvertTo
/// builds a decimal-tagged copy of the byte.
/// </summary>
private sealed class ByteDecimalOps : DecimalByteOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(decimal)base.Subtract(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
decimal converted = new decimal((int)(byte)value.Au());
Mdy result = new Mdi((object)converted);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public static new ByteDecimalOps Instance = new ByteDecimalOps();
}


/// <summary>
/// Byte on the left, string on the right. The string is parsed as a byte on every call.
/// </summary>
private class ByteStringOps : Operation {
private int Difference(Mdy left, Mdy right) {
int result = (byte)left.Au() - ParseByte(right);

return result;
}
/// <summary>
/// NumberStyles.Integer allows surrounding white space and a leading sign, so " 7 " parses to 7.
/// "-1" or "256" overflow and are rethrown as "Parsing error" with the inner message.
/// </summary>
protected byte ParseByte(Mdy value) {
try {
byte result = byte.Parse(value.Au().ToString(), System.Globalization.NumberStyles.Integer);

value.Ky((object)result);

return result;
} catch (System.Exception ex) {
throw new System.Exception("Parsing error " + ex.Message);
}
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = (byte)left.Au() + ParseByte(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Difference(left, right);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = Difference(left, right);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static ByteStringOps Instance = new ByteStringOps();
}


/// <summary>
/// String on the left, byte on the right. It swaps and negates ByteStringOps, and ConvertTo parses
/// the string into a byte.
/// </summary>
private sealed class StringByteOps : ByteStringOps {
public override object Add(Mdy left, Mdy right, MFU options) {
object result = base.Add(right, left, options);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = -(int)base.Subtract(right, left, options);

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseByte(value));

return result;
}
public static new StringByteOps Instance = new StringByteOps();
}


/// <summary>
/// Byte on the left, bool on the right. Compare counts any non-zero byte as 1. Unlike the short,
/// int, long, float and double cells, ConvertTo also treats any non-zero value as true.
/// </summary>
private class ByteBooleanOps : NoArithmeticOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int leftFlag = (byte)left.Au() == 0 ? 0 : 1;
int rightFlag = (bool)right.Au() ? 1 : 0;
int result = leftFlag - rightFlag;

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)((byte)value.Au() != 0));

return result;
}
public static ByteBooleanOps Instance = new ByteBooleanOps();
}


/// <summary>
/// Bool on the left, byte on the right. It swaps and negates ByteBooleanOps, and conversion returns
/// the bool unchanged.
/// </summary>
private sealed class BooleanByteOps : ByteBooleanOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new BooleanByteOps Instance = new BooleanByteOps();
}


/// <summary>
/// Both operands are byte arrays. Add returns null from GenericOps, and Subtract equals Compare.
/// </summary>
private sealed class BinaryOps : GenericOps {
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
/// <summary>
/// Length decides first, so a shorter array always sorts first: [9] against [0,0] gives 1 - 2 = -1.
/// Equal lengths compare byte by byte until the first difference: [1,2] against [1,5] gives 2 - 5 =
/// -3.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
byte[] leftBytes = (byte[])left.Au();
byte[] rightBytes = (byte[])right.Au();
int leftLength = leftBytes.Length;
int rightLength = rightBytes.Length;
int difference, index, result;

if (leftLength != rightLength) {
result = leftLength - rightLength;
} else {
difference = 0;

for (index = 0; difference == 0 && index < leftLength; ++index) {
difference = leftBytes[index] - rightBytes[index];
}

result = difference;
}

return result;
}
/// <summary>
/// Converting binary to the binary column yields an int, not an array: a hash built as 31 × hash +
/// byte from 1. For example, [1,2] gives 31 × 1 + 1 = 32, then 31 × 32 + 2 = 994.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
byte[] bytes = (byte[])value.Au();
int hash = 1;
Mdy result;

foreach (byte current in bytes) {
hash = 31 * hash + current;
}
result = new Mdi((object)hash);

return result;
}
public static new BinaryOps Instance = new BinaryOps();
}


/// <summary>
/// Both operands are SM values, and the order comes from SM.uB. There is no addition, and Subtract
/// returns the comparison.
/// </summary>
private sealed class TimeOps : Operation {
private int CompareTimes(SM left, SM right) {
int result = left.uB(right);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
SM leftTime = (SM)left.Au();
SM rightTime = (SM)right.Au();
int result = CompareTimes(leftTime, rightTime);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static TimeOps Instance = new TimeOps();
}


private class TimeStringOps : Operation {
/// <summary>
/// Reads the value as text and parses it with options.Az(true).t(text, 17, 0). An SM result is used
/// directly, and anything else is cast to gh and turned into an SM by ToTime. A null result fails
/// the is test, lands in the gh branch and throws "Wrong time literal."; a result that is neither
/// SM nor gh throws InvalidCastException at the cast.
/// </summary>
protected SM ParseTime(Mdy value, MFU options) {
object raw = value.Au();
string text = System.Convert.ToString(raw);
object parsed = options.Az(true).t(text, 17, 0);
SM time;
gh timestamp;
SM result;

if (parsed is SM) {
time = (SM)parsed;

if (time == null) {
throw new System.Exception("Wrong time literal.");
}

result = time;
} else {
timestamp = (gh)parsed;

if (timestamp == null) {
throw new System.Exception("Wrong time literal.");
}

result = ToTime(timestamp);
}

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
/// <summary>
/// Time on the left, string on the right. The parsed right-hand time is handed to right.Ky before
/// SM.uB compares it.
/// </summary>
public override int Compare(Mdy left, Mdy right, MFU options) {
SM leftTime = (SM)left.Au();
SM rightTime = ParseTime(right, options);

right.Ky((object)rightTime);

int result = leftTime.uB(rightTime);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static TimeStringOps Instance = new TimeStringOps();
}


/// <summary>
/// String on the left, time on the right. It parses the left side, hands it to left.Ky and compares
/// with uB directly instead of swapping and negating the base.
/// </summary>
private sealed class StringTimeOps : TimeStringOps {
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
SM leftTime = ParseTime(left, options);
SM rightTime = (SM)right.Au();

left.Ky((object)leftTime);

int result = leftTime.uB(rightTime);

return result;
}
/// <summary>
/// Builds the result with the three-argument Mdi constructor, passing 17 and false. 17 is the same
/// code ParseTime passes to the parser.
/// </summary>
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)ParseTime(value, options), 17, false);

return result;
}
public static new StringTimeOps Instance = new StringTimeOps();
}


/// <summary>
/// Time on the left, gh date on the right. The date is reduced to an SM through ToTime, handed to
/// right.Ky and then compared with uB.
/// </summary>
private class TimeDateOps : Operation {
protected SM DateToTime(Mdy value) {
gh timestamp = (gh)value.Au();
SM result = ToTime(timestamp);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
SM leftTime = (SM)left.Au();
SM rightTime = DateToTime(right);

right.Ky((object)rightTime);

int result = leftTime.uB(rightTime);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static TimeDateOps Instance = new TimeDateOps();
}


/// <summary>
/// gh date on the left, time on the right. The date is reduced through ToTime and handed to
/// left.Ky, and ConvertTo returns that SM through the Mdi constructor taking 17 and false.
/// </summary>
private sealed class DateTimeOps : TimeDateOps {
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
SM leftTime = DateToTime(left);
SM rightTime = (SM)right.Au();

left.Ky((object)leftTime);

int result = leftTime.uB(rightTime);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = new Mdi((object)DateToTime(value), 17, false);

return result;
}
public static new DateTimeOps Instance = new DateTimeOps();
}


/// <summary>
/// Both operands are Guids, compared with Guid.CompareTo. Add returns null, and ConvertTo is
/// inherited from GenericOps and returns the value unchanged.
/// </summary>
private class GuidOps : GenericOps {
/// <summary>
/// Casts the stored value to string, so a non-string throws InvalidCastException, then parses it
/// with options.Az(true).Mt.
/// </summary>
protected System.Guid ParseGuid(Mdy value, MFU options) {
string text = (string)value.Au();
System.Guid result = options.Az(true).Mt(text);

return result;
}
public override object Subtract(Mdy left, Mdy right, MFU options) {
object result = Compare(left, right, options);

return result;
}
public override object Add(Mdy left, Mdy right, MFU options) {
object result = null;

return result;
}
public override int Compare(Mdy left, Mdy right, MFU options) {
System.Guid leftGuid = (System.Guid)left.Au();
System.Guid rightGuid = (System.Guid)right.Au();
int result = leftGuid.CompareTo(rightGuid);

return result;
}
public static new GuidOps Instance = new GuidOps();
}


/// <summary>
/// String on the left, Guid on the right. The left string is parsed and handed to left.Ky before
/// comparing.
/// </summary>
private class StringGuidOps : GuidOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
System.Guid leftGuid = ParseGuid(left, options);
System.Guid rightGuid = (System.Guid)right.Au();

left.Ky((object)leftGuid);

int result = leftGuid.CompareTo(rightGuid);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
// Builds the Guid result with the three-argument Mdi constructor, passing 9 and false.
Mdy result = new Mdi((object)ParseGuid(value, options), 9, false);

return result;
}
public static new StringGuidOps Instance = new StringGuidOps();
}


/// <summary>
/// Guid on the left, string on the right. It swaps so the base parses the right-hand string, then
/// negates. A Guid asked to become a string is returned unchanged.
/// </summary>
private sealed class GuidStringOps : StringGuidOps {
public override int Compare(Mdy left, Mdy right, MFU options) {
int result = -base.Compare(right, left, options);

return result;
}
public override Mdy ConvertTo(Mdy value, int sqlType, MFU options) {
Mdy result = value;

return result;
}
public static new GuidStringOps Instance = new GuidStringOps();
}


/// <summary>
/// One sample value per type. p returns these same shared instances on every call, and s reads only
/// their tag, so their contents do not affect conversion.
/// </summary>
private sealed class DefaultValues {
public static Mdy ByteValue;
public static Mdy ShortValue;
public static Mdy IntValue;
public static Mdy LongValue;
public static Mdy FloatValue;
public static Mdy DoubleValue;
public static Mdy StringValue;
public static Mdy BooleanValue;
public static Mdy DateValue;
public static Mdy DecimalValue;
public static Mdy BinaryValue;
public static Mdy TimeValue;
public static Mdy NullValue;

/// <summary>
/// Runs when the class is first used. DateValue holds System.DateTime.Now at that moment and keeps
/// it, BooleanValue is true, and BinaryValue is a one-byte zero array.
/// </summary>
static DefaultValues() {
ByteValue = new Mdi((object)(byte)0);
ShortValue = new Mdi((object)(short)0);
IntValue = new Mdi((object)0);
LongValue = new Mdi((object)0L);
FloatValue = new Mdi((object)0f);
DoubleValue = new Mdi((object)0d);
StringValue = new Mdi((object)"");
BooleanValue = new Mdi((object)true);
DateValue = new Mdi((object)new gh(System.DateTime.Now));
DecimalValue = new Mdi((object)new decimal(0));
BinaryValue = new Mdi((object)new byte[1]);
TimeValue = new Mdi((object)SM.U(0, 0, 0, 0));
// p returns this for any sqlType code it does not list.
NullValue = new Mdi((object)null);
}
}
}


}
