/*
 * Holds one scalar value, sorts it into one of thirteen kinds, and sends arithmetic, comparison
 * and conversion between any two values through a 13 by 13 table of shared operation objects,
 * indexed by the left kind code and then the right kind code. The constructor first turns
 * DateTimeValue inputs into a DateTime or a TimeValue and only then detects the kind, so every
 * later lookup depends on the runtime type of the stored scalar. The static Add, Subtract and
 * ConvertValue and the instance CompareValues settle null operands before consulting the table.
 * Mirrored cells reuse one implementation by swapping the operands and negating the result.
 * Operations that parse text or reduce a date to a time hand the result back to the operand
 * through SetConvertedValue.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
    /// <summary>
    /// Contains a value of a simple type.
    /// </summary>
    internal abstract class ValueBase : IValue
    {
        /// <summary>
        /// Kind detected from the current value. Its code picks the row, when this value is the
        /// left operand, or the column of the operations table. Only SetValue assigns it, and
        /// always together with value, so the two cannot drift apart.
        /// </summary>
        private ValueBase.DataTypeKind kind;
        /// <summary>
        /// Shared dispatch table, filled once by the static constructor. The first index is the
        /// left operand's kind code and the second is the right operand's, both in 0..12; every row
        /// has thirteen entries, so any pair of kinds finds a cell.
        /// </summary>
        private static ValueBase.Operation[][] operations;
        /// <summary>
        /// The held scalar. A null here makes IsNull true and the detected kind Empty, and the
        /// static helpers return a null result for it without touching the table.
        /// </summary>
        private object value = null;

        /// <summary>
        /// Format code of the value. The date/time literal operations pass the other operand's
        /// format code into ParseDateTime, where 17 is kept and every other code becomes 6.
        /// </summary>
        public abstract int GetFormatCode();

        /// <summary>
        /// Normalization has to run before SetValue, because DetectKind has no case for
        /// DateTimeValue and would file an unconverted one under Empty, sending it to the generic
        /// fallback row.
        /// </summary>
        protected ValueBase(object rawValue, bool convertTimes)
        {
            rawValue = NormalizeValue(rawValue, convertTimes);
            this.SetValue(rawValue);
        }

        /// <summary>
        /// Sets a flag on dateTime through QC according to typeCode: 17 passes 2, 5 passes 1, and 6
        /// and every other code leave the object untouched.
        /// </summary>
        public static void ApplyTimeFlags(DateTimeValue dateTime, int typeCode)
        {
            if (typeCode == 6)
            {
            }
            else if (typeCode == 17)
            {
                dateTime.QC(2);
            }
            else if (typeCode == 5)
            {
                dateTime.QC(1);
            }
        }

        /// <summary>
        /// Turns a DateTimeValue into a scalar that DetectKind recognizes and passes every other
        /// input through unchanged, null included. With convertTimes set and Fw() returning 2, the
        /// result is a TimeValue built from the components; in every other DateTimeValue case it is
        /// the DateTime returned by FO().
        /// </summary>
        private static object NormalizeValue(object rawValue, bool convertTimes)
        {
            DateTimeValue dateTime;
            object result;
            bool isDateTime = rawValue is DateTimeValue;
            if (!isDateTime)
            {
                result = rawValue;
            }
            else
            {
                dateTime = (DateTimeValue)rawValue;
                // Because of the short-circuit &&, Fw() is consulted only when convertTimes is
                // true; otherwise FO() is used directly.
                result = convertTimes && dateTime.Fw() == 2 ? ToTimeValue(dateTime) : (object)dateTime.FO();
            }
            return result;
        }

        /// <summary>
        /// Builds a TimeValue from FV, FE, FS and FI, in that order. Normalization, time literal
        /// parsing and date-to-time reduction all go through here, so a change affects all three
        /// paths.
        /// </summary>
        private static TimeValue ToTimeValue(DateTimeValue dateTime)
        {
            TimeValue result = TimeValue.FromComponents(dateTime.FV(), dateTime.FE(), dateTime.FS(), dateTime.FI());
            return result;
        }

        /// <summary>
        /// Gives the readable type name used in error messages. Kind codes 0..11 map to fixed
        /// lowercase names; code 12, Empty, falls through to the CLR type name of the held value,
        /// so a char value is reported as System.Char.
        /// </summary>
        private static string GetTypeName(IValue item)
        {
            int code = item.GetTypeCode();
            string name;
            if (code == DataTypeKind.Byte.GetCode())
                name = "byte";
            else if (code == DataTypeKind.Short.GetCode())
                name = "short";
            else if (code == DataTypeKind.Integer.GetCode())
                name = "integer";
            else if (code == DataTypeKind.Long.GetCode())
                name = "long";
            else if (code == DataTypeKind.Float.GetCode())
                name = "float";
            else if (code == DataTypeKind.Double.GetCode())
                name = "double";
            else if (code == DataTypeKind.String.GetCode())
                name = "string";
            else if (code == DataTypeKind.Boolean.GetCode())
                name = "boolean";
            else if (code == DataTypeKind.Date.GetCode())
                name = "date";
            else if (code == DataTypeKind.Decimal.GetCode())
                name = "decimal";
            else if (code == DataTypeKind.Binary.GetCode())
                name = "binary";
            else if (code == DataTypeKind.Time.GetCode())
                name = "time";
            else
                name = item.GetValue().GetType().ToString();
            // Callers build messages from this name, so the fixed names above are what users see
            // when a comparison or conversion fails.
            return name;
        }

        /// <summary>
        /// The only place where kind and value are assigned. The constructor and ReplaceValue both
        /// go through it, so the kind always matches the last value stored.
        /// </summary>
        private void SetValue(object newValue)
        {
            kind = DetectKind(newValue);
            value = newValue;
        }

        /// <summary>
        /// Returns the 0..12 kind code, which is a different number from GetFormatCode and from the
        /// type codes taken by DefaultValueFor. Only this code is valid as a table index.
        /// </summary>
        public int GetTypeCode()
        {
            int code = kind.GetCode();
            return code;
        }

        /// <summary>
        /// Returns the scalar as stored after normalization, boxed. The operations unbox it with
        /// exact-type casts, so a boxed int cannot be read as a short or a long.
        /// </summary>
        public virtual object GetValue()
        {
            object result = value;
            return result;
        }

        /// <summary>
        /// Stores a replacement and detects its kind again. Unlike the constructor it skips
        /// NormalizeValue, so a DateTimeValue passed here is kept as is and classified as Empty.
        /// </summary>
        public virtual void ReplaceValue(object newValue)
        {
            this.SetValue(newValue);
        }

        /// <summary>
        /// Receives the parsed or reduced form of an operand after an operation has produced it,
        /// for example the int 42 read from the text "42". This base version does nothing and the
        /// original value stays.
        /// </summary>
        public virtual void SetConvertedValue(object converted)
        {
        }

        /// <summary>
        /// All null values hash to -1. Otherwise the scalar's own hash is used, so two values of
        /// different kinds that compare equal, such as int 1 and double 1.0, can still give
        /// different hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = IsNull() ? -1 : value.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Equality comes from CompareValues, so two nulls are equal, null never equals a non-null
        /// value, and mixed kinds are equal when their cell reports 0: short 5 against true goes
        /// through ShortBooleanOperation and gives 1 - 1 = 0. Exceptions from the comparison
        /// propagate.
        /// </summary>
        public virtual bool IsEqualTo(IValue other, ComparerSource source)
        {
            bool equal = this.CompareValues(other, source) == 0;
            return equal;
        }

        /// <summary>
        /// Only a null scalar counts. A non-null value of an unrecognized type also has the Empty
        /// kind but is not null here.
        /// </summary>
        public virtual bool IsNull()
        {
            bool isNull = value == null;
            return isNull;
        }

        /// <summary>
        /// Orders this value against other. Nulls are settled first: two nulls give 0, a value
        /// against null gives int.MaxValue, and null against a value gives -int.MaxValue, so nulls
        /// sort lowest. Otherwise the cell at [this kind][other kind] decides. Only the sign of the
        /// result carries meaning, since several cells return raw differences, such as 7 for short
        /// 10 against short 3.
        /// </summary>
        public virtual int CompareValues(IValue other, ComparerSource source)
        {
            try
            {
                // A null reference for other is treated like a null value, so callers may pass
                // either.
                if (other == null || other.IsNull())
                    return IsNull() ? 0 : int.MaxValue;
                // -2147483647 equals -int.MaxValue, not int.MinValue, so it can be negated without
                // overflow and still mirrors the int.MaxValue returned above.
                if (IsNull())
                    return -2147483647;
                // Example: this int 3, kind 2, against long 5, kind 3, selects IntLongOperation,
                // which widens 3 to a long and returns -1.
                return operations[this.GetTypeCode()][other.GetTypeCode()].Compare(this, other, source);
            }
            catch (Exception ex)
            {
                // Any failure, including an InvalidCastException from unboxing or a parse error
                // from a text cell, is rethrown with both type names and the original exception
                // kept as the inner one.
                string thisType = GetTypeName(this);
                string otherType = GetTypeName(other);
                // The message names the other operand's type first and this operand's second.
                string message = "Cannot compare data type of " + otherType + " to " + thisType + " [" + ex.Message + "]";
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Classifies by exact runtime type. Types without a case, such as char, uint or
        /// DateTimeValue, land in Empty together with null; every entry in the Empty row and in the
        /// Empty column is the generic ObjectOperation.
        /// </summary>
        private static ValueBase.DataTypeKind DetectKind(object candidate)
        {
            ValueBase.DataTypeKind result;
            // Null must be tested first; every is test below is false for null, but reaching the
            // final else would give the same Empty result either way.
            if (candidate == null)
                result = DataTypeKind.Empty;
            else if (candidate is long)
                result = DataTypeKind.Long;
            else if (candidate is int)
                result = DataTypeKind.Integer;
            else if (candidate is double)
                result = DataTypeKind.Double;
            else if (candidate is float)
                result = DataTypeKind.Float;
            else if (candidate is bool)
                result = DataTypeKind.Boolean;
            else if (candidate is string)
                result = DataTypeKind.String;
            else if (candidate is DateTime)
                result = DataTypeKind.Date;
            else if (candidate is short)
                result = DataTypeKind.Short;
            else if (candidate is byte)
                result = DataTypeKind.Byte;
            else if (candidate is decimal)
                result = DataTypeKind.Decimal;
            else if (candidate is byte[])
                result = DataTypeKind.Binary;
            else if (candidate is TimeValue)
                result = DataTypeKind.Time;
            else
                result = DataTypeKind.Empty;
            return result;
        }

        /// <summary>
        /// Adds two values through the table and wraps the raw result in a new ValueNode. A null on
        /// either side gives a null value without consulting the table. The result type follows C#
        /// promotion inside the chosen cell, so byte 200 plus byte 100 yields int 300, while pairs
        /// handled by ObjectOperation, such as two booleans, yield a null value because its Add
        /// returns null.
        /// </summary>
        public static IValue Add(IValue left, IValue right, ComparerSource source)
        {
            // Example: int 2 plus long 3 uses operations[2][3], IntLongOperation, which returns
            // the long 5.
            IValue result = left.IsNull() || right.IsNull() ? new ValueNode((object)null) : new ValueNode(operations[left.GetTypeCode()][right.GetTypeCode()].Add(left, right, source));
            return result;
        }

        /// <summary>
        /// Same dispatch and null rule as Add. For dates, times, binary data and fallback pairs the
        /// Subtract of the cell returns a comparison result, so subtracting two dates gives an int
        /// ordering value, not a time span.
        /// </summary>
        public static IValue Subtract(IValue left, IValue right, ComparerSource source)
        {
            IValue result = left.IsNull() || right.IsNull() ? new ValueNode((object)null) : new ValueNode(operations[left.GetTypeCode()][right.GetTypeCode()].Subtract(left, right, source));
            return result;
        }

        /// <summary>
        /// Divides a number by a long. Every numeric dividend gives a double, except that a decimal
        /// stays decimal. A null reference, a null value or a zero divisor returns
        /// ConstantValue2.Null instead of throwing, and so does any non-numeric kind such as
        /// string, boolean or DateTime. Example: int 7 over 2 gives double 3.5, and decimal 7 over
        /// 2 gives decimal 3.5.
        /// </summary>
        public static IValue Divide(IValue dividend, long divisor)
        {
            object number;
            IValue result;
            // The checks are ordered so that IsNull is only called on a non-null reference.
            bool canDivide = dividend != null && !dividend.IsNull() && divisor != 0L;
            if (!canDivide)
            {
                result = ConstantValue2.Null;
            }
            else
            {
                // Each branch below first unboxes to the exact stored type, since unboxing a boxed
                // value as a different numeric type throws.
                number = dividend.GetValue();
                if (number is float)
                    result = new ValueNode((object)((double)(float)number / (double)divisor));
                else if (number is double)
                    result = new ValueNode((object)((double)number / divisor));
                else if (number is short)
                    result = new ValueNode((object)((double)(short)number / (double)divisor));
                else if (number is int)
                    result = new ValueNode((object)((double)(int)number / (double)divisor));
                else if (number is long)
                    result = new ValueNode((object)((double)(long)number / (double)divisor));
                else if (number is byte)
                    result = new ValueNode((object)((double)(byte)number / (double)divisor));
                else if (number is decimal)
                    result = new ValueNode((object)((decimal)number / (decimal)divisor));
                else
                    result = ConstantValue2.Null;
            }
            return result;
        }

        /// <summary>
        /// Picks a shared default for a type code. ConvertToCode uses the kind of the returned
        /// value as its conversion target, so this mapping also decides which table column a code
        /// converts into. Codes 7 and 21 share the decimal zero, codes 5, 6 and 17 share the
        /// date/time default, and every unlisted code gives the null default.
        /// </summary>
        public static IValue DefaultValueFor(int typeCode, ComparerSource source)
        {
            IValue result;
            // This check must come before the switch, which would otherwise map code 2 to ByteZero
            // every time. When source.em() is true, code 2 yields the zero time instead.
            if (typeCode == 2 && source.em())
            {
                result = DefaultValues.ZeroTime;
            }
            else
            {
                switch (typeCode)
                {
                    case 2:
                        result = DefaultValues.ByteZero;
                        break;
                    case 16:
                        result = DefaultValues.EmptyString;
                        break;
                    case 11:
                        result = DefaultValues.IntegerZero;
                        break;
                    case 12:
                        result = DefaultValues.LongZero;
                        break;
                    case 10:
                        result = DefaultValues.ShortZero;
                        break;
                    case 3:
                        // Code 3 defaults to true, not false.
                        result = DefaultValues.TrueValue;
                        break;
                    case 15:
                        result = DefaultValues.FloatZero;
                        break;
                    case 8:
                        result = DefaultValues.DoubleZero;
                        break;
                    case 7:
                    case 21:
                        result = DefaultValues.DecimalZero;
                        break;
                    case 5:
                    case 6:
                    case 17:
                        // CurrentDateTime holds the DateTime.Now read once when DefaultValues was
                        // initialized, not the time of this call.
                        result = DefaultValues.CurrentDateTime;
                        break;
                    case 1:
                        // EmptyBytes is a one-element array holding a single zero byte, not an
                        // array of length zero.
                        result = DefaultValues.EmptyBytes;
                        break;
                    default:
                        // NullValue has the Empty kind, code 12, so converting with an unlisted
                        // type code targets the Empty column, whose ObjectOperation returns the
                        // source unchanged.
                        result = DefaultValues.NullValue;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts source toward targetKind, which is a 0..12 kind code, by calling Convert on the
        /// cell at [source kind][targetKind]; typeCode is passed through for the cells that parse
        /// date/time text. A null reference or null value comes back unchanged. Widening pairs
        /// build a new value, while many narrowing pairs return the source as it is: a double with
        /// the Integer kind as target stays a double.
        /// </summary>
        public static IValue ConvertValue(IValue source, int targetKind, int typeCode, ComparerSource comparer)
        {
            try
            {
                return source == null || source.IsNull() ? source : operations[source.GetTypeCode()][targetKind].Convert(source, typeCode, comparer);
            }
            catch (Exception ex)
            {
                // Failures, such as text that does not parse as the target number, are rethrown
                // with the source type named and the original kept as the inner exception.
                string typeName = GetTypeName(source);
                string message = "Cannot convert value of type " + typeName + " [" + ex.Message + "]";
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Maps a type code to a kind through DefaultValueFor and converts to it. Example: text
        /// "42" with type code 11 picks IntegerZero, kind 2, so operations[6][2],
        /// IntReversedParseOperation, parses it into int 42. Int 7 with type code 8 picks
        /// DoubleZero, kind 5, and IntDoubleOperation returns double 7.
        /// </summary>
        public static IValue ConvertToCode(IValue source, int typeCode, ComparerSource comparer)
        {
            IValue result = ConvertValue(source, DefaultValueFor(typeCode, comparer).GetTypeCode(), typeCode, comparer);
            return result;
        }

        /// <summary>
        /// Builds the table once. Rows and columns follow the DataTypeKind codes: 0 Byte, 1 Short,
        /// 2 Integer, 3 Long, 4 Float, 5 Double, 6 String, 7 Boolean, 8 Date, 9 Decimal, 10 Binary,
        /// 11 Time, 12 Empty. Every cell expects its left operand of the row type and its right of
        /// the column type, exactly, since they unbox with casts. Reordering the kinds or a row
        /// here breaks the cells without any compile error.
        /// </summary>
        static ValueBase()
        {
            // any is the generic fallback. It fills every pair without a dedicated operation,
            // including the whole Empty row and column and every Binary pair except binary against
            // binary.
            Operation any = ObjectOperation.Instance;
            // Mirrored cells hold a Reversed or Negated subclass of the partner cell's operation.
            // For example [1][0] holds ByteShortReversedOperation, which swaps the short and the
            // byte so that ByteShortOperation sees the byte first. Decimal row classes are named
            // with the other type first but expect the decimal on the left.
            operations = new Operation[][]
            {
                new Operation[] { ByteOperation.Instance, ByteShortOperation.Instance, ByteIntOperation.Instance, ByteLongOperation.Instance, ByteFloatOperation.Instance, ByteDoubleOperation.Instance, ByteParseOperation.Instance, ByteBooleanOperation.Instance, any, ByteDecimalReversedOperation.Instance, any, any, any },
                new Operation[] { ByteShortReversedOperation.Instance, ShortArithmeticOperation.Instance, ShortIntOperation.Instance, ShortLongOperation.Instance, ShortFloatOperation.Instance, ShortDoubleOperation.Instance, ShortParseOperation.Instance, ShortBooleanOperation.Instance, any, DecimalShortReversedOperation.Instance, any, any, any },
                new Operation[] { ByteIntReversedOperation.Instance, ShortIntReversedOperation.Instance, IntOperation.Instance, IntLongOperation.Instance, IntFloatOperation.Instance, IntDoubleOperation.Instance, IntParseOperation.Instance, IntBooleanOperation.Instance, any, DecimalIntReversedOperation.Instance, any, any, any },
                new Operation[] { ByteLongReversedOperation.Instance, ShortLongReversedOperation.Instance, IntLongReversedOperation.Instance, LongOperation.Instance, LongFloatOperation.Instance, LongDoubleOperation.Instance, LongParseOperation.Instance, LongBooleanOperation.Instance, any, DecimalLongReversedOperation.Instance, any, any, any },
                new Operation[] { ByteFloatReversedOperation.Instance, ShortFloatReversedOperation.Instance, IntFloatReversedOperation.Instance, LongFloatReversedOperation.Instance, FloatOperation.Instance, FloatDoubleReversedOperation.Instance, FloatParseOperation.Instance, FloatBooleanOperation.Instance, any, DecimalFloatReversedOperation.Instance, any, any, any },
                new Operation[] { ByteDoubleReversedOperation.Instance, ShortDoubleReversedOperation.Instance, IntDoubleReversedOperation.Instance, LongDoubleReversedOperation.Instance, FloatDoubleOperation.Instance, DoubleOperation.Instance, DoubleParseOperation.Instance, DoubleBooleanOperation.Instance, any, DecimalDoubleReversedOperation.Instance, any, any, any },
                new Operation[] { ByteParseReversedOperation.Instance, ShortReversedParseOperation.Instance, IntReversedParseOperation.Instance, LongReversedParseOperation.Instance, FloatReversedParseOperation.Instance, DoubleReversedParseOperation.Instance, StringOperation.Instance, StringBooleanOperation.Instance, DateTimeLeftLiteralOperation.Instance, DecimalParseReversedOperation.Instance, any, TimeLiteralReversedOperation.Instance, any },
                new Operation[] { ByteBooleanNegatedOperation.Instance, ShortBooleanNegatedOperation.Instance, IntBooleanNegatedOperation.Instance, LongBooleanNegatedOperation.Instance, FloatBooleanNegatedOperation.Instance, DoubleBooleanNegatedOperation.Instance, StringBooleanNegatedOperation.Instance, any, any, BooleanDecimalNegatedOperation.Instance, any, any, any },
                new Operation[] { any, any, any, any, any, any, DateTimeRightLiteralOperation.Instance, any, DateTimeOperation.Instance, any, any, DateTimeToTimeReversedOperation.Instance, any },
                new Operation[] { ByteDecimalOperation.Instance, DecimalShortOperation.Instance, DecimalIntOperation.Instance, DecimalLongOperation.Instance, DecimalFloatOperation.Instance, DecimalDoubleOperation.Instance, DecimalParseOperation.Instance, BooleanDecimalOperation.Instance, any, DecimalOperation.Instance, any, any, any },
                new Operation[] { any, any, any, any, any, any, any, any, any, any, ByteArrayOperation.Instance, any, any },
                new Operation[] { any, any, any, any, any, any, TimeLiteralOperation.Instance, any, DateTimeToTimeOperation.Instance, any, any, TimeOperation.Instance, any },
                new Operation[] { any, any, any, any, any, any, any, any, any, any, any, any, any }
            };
        }

        /// <summary>
        /// Contract for one pairing of left kind and right kind. Add and Subtract return a raw
        /// boxed result that ValueBase wraps. Compare returns an int whose sign orders left against
        /// right. Convert turns item into the column's kind for ConvertValue, or returns item when
        /// the pair does not convert.
        /// </summary>
        private abstract class Operation
        {
            /// <summary>
            /// Only reached with both operands non-null; ValueBase settles nulls before dispatch.
            /// </summary>
            public abstract object Add(IValue left, IValue right, ComparerSource source);
            public abstract object Subtract(IValue left, IValue right, ComparerSource source);
            public abstract int Compare(IValue left, IValue right, ComparerSource source);
            public abstract IValue Convert(IValue item, int typeCode, ComparerSource source);
        }

        /// <summary>
        /// Fallback for pairs without a dedicated operation. It compares values whose CLR types are
        /// assignable in either direction, using IComparable when both support it, and it has no
        /// fields, so one shared instance is enough. Add returns null and Convert returns the item
        /// unchanged.
        /// </summary>
        private class ObjectOperation : Operation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            /// <summary>
            /// Both values are non-null here, as the callers settle nulls first. Throws unless one
            /// value's type is assignable from the other's, so an int against a DateTime fails even
            /// though both are IComparable. Two booleans compare with CompareTo, which puts false
            /// before true.
            /// </summary>
            private int CompareObjects(IValue left, IValue right)
            {
                object leftValue = left.GetValue();
                object rightValue = right.GetValue();
                int result;
                // Assignability is tested both ways, so a value of a derived type can be compared
                // with one of its base type whichever side it is on.
                bool assignable = leftValue.GetType().IsAssignableFrom(rightValue.GetType()) || rightValue.GetType().IsAssignableFrom(leftValue.GetType());
                if (!assignable)
                {
                    string leftType = ValueBase.GetTypeName(left);
                    string rightType = ValueBase.GetTypeName(right);
                    throw new Exception("Impossible to cast type of " + leftType + " to " + rightType + " for value '" + leftValue.ToString() + "'");
                }
                // When either value is not IComparable, the hash codes are subtracted, which gives
                // a fixed but arbitrary order.
                if (leftValue is IComparable && rightValue is IComparable)
                    result = ((IComparable)leftValue).CompareTo(rightValue);
                else
                    result = leftValue.GetHashCode() - rightValue.GetHashCode();
                return result;
            }

            /// <summary>
            /// Returns the comparison result boxed as an int, not a difference of the values. Two
            /// strings reach this through StringOperation, so their Subtract uses the
            /// culture-sensitive string.CompareTo rather than the source-dependent Compare.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.CompareObjects(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = this.CompareObjects(left, right);
                return result;
            }

            /// <summary>
            /// No conversion happens: ConvertValue gets back the original object.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            /// <summary>
            /// Each subclass hides this field with its own static Instance through new, so a table
            /// entry always names the singleton of the exact class it wants.
            /// </summary>
            public static ObjectOperation Instance = new ObjectOperation();
        }

        /// <summary>
        /// Handles a date against a date and is the base of the literal-parsing variants, which
        /// share its UTC comparison and its parser. Add is inherited from ObjectOperation and
        /// returns null.
        /// </summary>
        private class DateTimeOperation : ObjectOperation
        {
            /// <summary>
            /// Both sides are moved to UTC before comparing, so a Local and a Utc DateTime for the
            /// same instant compare equal. Values of Unspecified kind are treated as local by
            /// ToUniversalTime.
            /// </summary>
            protected int CompareDateTimes(DateTime left, DateTime right)
            {
                int result = DateTime.Compare(left.ToUniversalTime(), right.ToUniversalTime());
                return result;
            }

            /// <summary>
            /// Subtracting two dates gives the int from Compare, boxed. Because Compare is virtual,
            /// the literal subclasses also parse their text before subtracting.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            /// <summary>
            /// Parses the text form of item through source.DU(true).q, passing 17 when typeCode is
            /// 17 and 6 for every other code.
            /// </summary>
            protected DateTime ParseDateTime(IValue item, int typeCode, ComparerSource source)
            {
                object raw = item.GetValue();
                string text = System.Convert.ToString(raw);
                DateTimeValue parsed = (DateTimeValue)source.DU(true).q(text, typeCode == 17 ? 17 : 6, 0);
                // A null result means the text was not accepted, and a generic literal error is
                // thrown. Otherwise the DateTime from FO() is returned.
                if (parsed == null)
                {
                    throw new Exception("Wrong date/time/timestamp literal.");
                }
                DateTime result = parsed.FO();
                return result;
            }

            /// <summary>
            /// Both values must already be DateTime; the literal subclasses override this method so
            /// that one side is parsed from text first.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                DateTime leftDate = (DateTime)left.GetValue();
                DateTime rightDate = (DateTime)right.GetValue();
                int result = CompareDateTimes(leftDate, rightDate);
                return result;
            }

            public static new DateTimeOperation Instance = new DateTimeOperation();
        }

        /// <summary>
        /// Cell String row, Date column: the left operand is date/time text and the right a
        /// DateTime.
        /// </summary>
        private sealed class DateTimeLeftLiteralOperation : DateTimeOperation
        {
            /// <summary>
            /// Parses the left text with the right value's format code, so the same text can be
            /// read differently depending on what it is compared with. The parse runs before
            /// SetConvertedValue, so a bad literal throws and nothing is recorded.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                DateTime parsed = ParseDateTime(left, right.GetFormatCode(), source);
                DateTime rightDate = (DateTime)right.GetValue();
                left.SetConvertedValue((object)parsed);
                int result = CompareDateTimes(parsed, rightDate);
                return result;
            }

            /// <summary>
            /// Turns the text into a DateTime using the caller's typeCode; this is the conversion
            /// path from text to the Date kind.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)ParseDateTime(item, typeCode, source));
                return result;
            }

            public static new DateTimeLeftLiteralOperation Instance = new DateTimeLeftLiteralOperation();
        }

        /// <summary>
        /// Cell Date row, String column: mirror of the left-literal case, parsing the right text
        /// with the left value's format code.
        /// </summary>
        private sealed class DateTimeRightLiteralOperation : DateTimeOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                DateTime leftDate = (DateTime)left.GetValue();
                // The left DateTime is read before the right text is parsed, so a left operand
                // that is not a DateTime fails before any parse.
                DateTime parsed = ParseDateTime(right, left.GetFormatCode(), source);
                right.SetConvertedValue((object)parsed);
                int result = CompareDateTimes(leftDate, parsed);
                return result;
            }

            /// <summary>
            /// Converting a DateTime toward the String kind does not format it; the DateTime is
            /// returned unchanged.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new DateTimeRightLiteralOperation Instance = new DateTimeRightLiteralOperation();
        }

        /// <summary>
        /// Cell String row, String column. Add concatenates, while Subtract keeps the inherited
        /// comparison result.
        /// </summary>
        private sealed class StringOperation : ObjectOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                // Both sides are unboxed as string; the result is a new string of the two joined,
                // left first.
                object result = (string)left.GetValue() + (string)right.GetValue();
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                // source.ex() chooses IdentifierComparer.CompareIgnoreCase or, when false,
                // CompareNamesInvariant, so the same two strings can order differently under
                // different sources.
                int result = source.ex() ? IdentifierComparer.CompareIgnoreCase((string)left.GetValue(), (string)right.GetValue()) : IdentifierComparer.CompareNamesInvariant((string)left.GetValue(), (string)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                string text = System.Convert.ToString(item.GetValue());
                // When source.ex() is true the text is lowercased with ToLower, which follows the
                // current culture; otherwise it is kept as it is.
                IValue result = new ValueNode((object)(source.ex() ? text.ToLower() : text));
                return result;
            }

            public static new StringOperation Instance = new StringOperation();
        }

        /// <summary>
        /// Cell Short row, Float column. The short widens to float as C# promotes it, so Add and
        /// Subtract return a boxed float.
        /// </summary>
        private class ShortFloatOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (short)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Uses an equality test and a greater-than test instead of subtraction, so the result
            /// is only -1, 0 or 1. A NaN on the right fails both tests and yields -1.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (short)left.GetValue();
                float rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Short to Float, exact for every short value.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(float)(short)item.GetValue());
                return result;
            }

            public static ShortFloatOperation Instance = new ShortFloatOperation();
        }

        /// <summary>
        /// Cell Integer row, Float column. The int widens to float, whose 24-bit significand cannot
        /// hold every int.
        /// </summary>
        private class IntFloatOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (int)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (int)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Precision matters here: 16777217 rounds to 16777216 as a float, so int 16777217
            /// compares equal to float 16777216.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (int)left.GetValue();
                float rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Integer to Float; ints above 2^24 in magnitude round just as in
            /// Compare.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(float)(int)item.GetValue());
                return result;
            }

            public static IntFloatOperation Instance = new IntFloatOperation();
        }

        /// <summary>
        /// Cell Short row, Double column. The short widens to double, so Add and Subtract return a
        /// boxed double and every short value stays exact.
        /// </summary>
        private class ShortDoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (short)left.GetValue() - (double)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + (double)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Same three-way test as the float pairs; a NaN on the right yields -1.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (short)left.GetValue();
                double rightNumber = (double)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(double)(short)item.GetValue());
                return result;
            }

            public static ShortDoubleOperation Instance = new ShortDoubleOperation();
        }

        /// <summary>
        /// Cell Integer row, Double column. A double holds every int exactly, so no member loses
        /// precision on the int side.
        /// </summary>
        private class IntDoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (int)left.GetValue() - (double)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (int)left.GetValue() + (double)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (int)left.GetValue();
                double rightNumber = (double)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Integer to Double, used by ConvertValue when an int targets the
            /// Double kind.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(double)(int)item.GetValue());
                return result;
            }

            public static IntDoubleOperation Instance = new IntDoubleOperation();
        }

        /// <summary>
        /// Base for the pairs of a number or text with a boolean, where Add and Subtract are not
        /// defined: both throw a cast error naming the two kinds and the left value. Subclasses
        /// supply only Compare and Convert.
        /// </summary>
        private abstract class UncastableOperation : Operation
        {
            /// <summary>
            /// Always throws. The message calls ToString on the left value, so the left operand has
            /// to be non-null, which the null checks in CompareValues and Add ensure.
            /// </summary>
            private void ThrowCastError(IValue left, IValue right)
            {
                string leftType = ValueBase.GetTypeName(left);
                string rightType = ValueBase.GetTypeName(right);
                throw new Exception("Cannot cast data type of " + leftType + " to " + rightType + " for value '" + left.GetValue().ToString() + "'");
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                ThrowCastError(left, right);
                object result = null;
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                ThrowCastError(left, right);
                object result = null;
                return result;
            }
        }

        /// <summary>
        /// Cell Short row, Boolean column. The short becomes a flag, 0 for zero and 1 for anything
        /// else, and the true/false side becomes 1 or 0; the flags are subtracted, so results are
        /// -1, 0 or 1. Short 5 against true gives 1 - 1 = 0.
        /// </summary>
        private class ShortBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (short)left.GetValue() == 0 ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            /// <summary>
            /// Conversion to boolean maps only exactly 1 to true, so short 5 converts to false
            /// although Compare treats it like true.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)((short)item.GetValue() == 1));
                return result;
            }

            public static ShortBooleanOperation Instance = new ShortBooleanOperation();
        }

        /// <summary>
        /// Cell Integer row, Boolean column. Same flag rule as the short case: int 0 against true
        /// gives 0 - 1 = -1.
        /// </summary>
        private class IntBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (int)left.GetValue() == 0 ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            /// <summary>
            /// Only int 1 converts to true; 0 and every other value convert to false.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)((int)item.GetValue() == 1));
                return result;
            }

            public static IntBooleanOperation Instance = new IntBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, Short column. Swaps the operands so the short is on the left for the
        /// base Compare, then negates: true against short 0 gives -(0 - 1) = 1.
        /// </summary>
        private sealed class ShortBooleanNegatedOperation : ShortBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            /// <summary>
            /// A boolean is not converted toward the Short kind; the boolean item is returned.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ShortBooleanNegatedOperation Instance = new ShortBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Boolean row, Integer column, the swapped and negated form of IntBooleanOperation.
        /// </summary>
        private sealed class IntBooleanNegatedOperation : IntBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // As with the other negated boolean cells, conversion is a no-op that keeps the
                // boolean.
                IValue result = item;
                return result;
            }

            public static new IntBooleanNegatedOperation Instance = new IntBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Long row, Boolean column. Any non-zero long counts as 1 in Compare, while Convert
        /// turns only 1L into true.
        /// </summary>
        private class LongBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (long)left.GetValue() == 0L ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)((long)item.GetValue() == 1L));
                return result;
            }

            public static LongBooleanOperation Instance = new LongBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, Long column: swaps and negates around LongBooleanOperation, and
        /// Convert leaves the boolean as it is.
        /// </summary>
        private sealed class LongBooleanNegatedOperation : LongBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new LongBooleanNegatedOperation Instance = new LongBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Float row, Boolean column. Both 0f and -0f count as false in Compare since they are
        /// equal, and a NaN counts as non-zero. Only exactly 1f converts to true.
        /// </summary>
        private class FloatBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (float)left.GetValue() == 0f ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)((float)item.GetValue() == 1f));
                return result;
            }

            public static FloatBooleanOperation Instance = new FloatBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, Float column, the mirror of FloatBooleanOperation.
        /// </summary>
        private sealed class FloatBooleanNegatedOperation : FloatBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new FloatBooleanNegatedOperation Instance = new FloatBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Double row, Boolean column. Same rule as the float case, so 0.5 compares like true
        /// but converts to false.
        /// </summary>
        private class DoubleBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (double)left.GetValue() == 0d ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)((double)item.GetValue() == 1d));
                return result;
            }

            public static DoubleBooleanOperation Instance = new DoubleBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, Double column; swaps the operands and negates the base result.
        /// </summary>
        private sealed class DoubleBooleanNegatedOperation : DoubleBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new DoubleBooleanNegatedOperation Instance = new DoubleBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell String row, Boolean column. The text is read as a boolean before comparing: true, t
        /// or 1 mean true and false, f or 0 mean false, each matched with
        /// IdentifierComparer.NamesEqual.
        /// </summary>
        private class StringBooleanOperation : UncastableOperation
        {
            /// <summary>
            /// Returns true only for the true spellings. The right operand is used only in the
            /// error message.
            /// </summary>
            private bool ParseBoolean(IValue left, IValue right, ComparerSource source)
            {
                string text = (string)left.GetValue();
                // The true spellings are tried first, so the false list is checked only when none
                // of them matched.
                bool isTrue = IdentifierComparer.NamesEqual(text, "true") || IdentifierComparer.NamesEqual(text, "t") || IdentifierComparer.NamesEqual(text, "1");
                if (!isTrue)
                {
                    bool isFalse = IdentifierComparer.NamesEqual(text, "false") || IdentifierComparer.NamesEqual(text, "f") || IdentifierComparer.NamesEqual(text, "0");
                    if (!isFalse)
                    {
                        // Text matching neither list is rejected by calling the inherited
                        // Subtract, which always throws a cast error naming the text, so this
                        // method never returns for such input.
                        base.Subtract(left, right, source);
                    }
                }
                // Reaching here with isTrue false means the text matched a false spelling.
                return isTrue;
            }

            /// <summary>
            /// The parsed flag is recorded on the left operand before the flags are subtracted: "t"
            /// against false gives 1 - 0 = 1, and "no" throws.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                bool flag = ParseBoolean(left, right, source);
                left.SetConvertedValue((object)flag);
                int leftFlag = flag ? 1 : 0;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Passes item as both operands because the second one only feeds the error
                // message.
                IValue result = new ValueNode((object)ParseBoolean(item, item, source));
                return result;
            }

            public static StringBooleanOperation Instance = new StringBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, String column. The text is on the right, so the operands are swapped
        /// for the base parse and the result is negated.
        /// </summary>
        private sealed class StringBooleanNegatedOperation : StringBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // A boolean is not converted toward the String kind; the item comes back
                // unchanged.
                IValue result = item;
                return result;
            }

            public static new StringBooleanNegatedOperation Instance = new StringBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Short row, String column. The right text is parsed as a short and short arithmetic
        /// applies; Add widens to int, as C# does for shorts.
        /// </summary>
        private class ShortParseOperation : Operation
        {
            /// <summary>
            /// Both operands widen to int, so the difference cannot overflow and Compare can return
            /// it directly: short 3 against "10" gives -7.
            /// </summary>
            private int Difference(IValue left, IValue right)
            {
                int result = (short)left.GetValue() - this.ParseShort(right);
                return result;
            }

            /// <summary>
            /// Parses with short.Parse on the value's ToString, which follows the current culture;
            /// text that is not numeric or lies outside -32768..32767 throws. On success the parsed
            /// short is recorded on the operand.
            /// </summary>
            protected short ParseShort(IValue item)
            {
                try
                {
                    short parsed = short.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    // The rethrown exception names the operand value and carries only the message
                    // text of the original, not the original exception itself.
                    throw new Exception("Error parsing '" + item.GetValue() + "' as short: " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + this.ParseShort(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// A short is not converted toward the String kind; the short is returned unchanged.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            /// <summary>
            /// Returns the raw difference rather than -1, 0 or 1; callers rely only on its sign.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = Difference(left, right);
                return result;
            }

            public static ShortParseOperation Instance = new ShortParseOperation();
        }

        /// <summary>
        /// Cell Integer row, String column: the right text is parsed as an int.
        /// </summary>
        private class IntParseOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (int)left.GetValue() - ParseInt(right);
                return result;
            }

            /// <summary>
            /// Same parse-and-record pattern as ParseShort, using int.Parse on the value's ToString
            /// with the current culture.
            /// </summary>
            protected int ParseInt(IValue item)
            {
                try
                {
                    int parsed = int.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error parsing '" + item.GetValue() + "' as integer: " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (int)left.GetValue() + ParseInt(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            /// <summary>
            /// Uses three-way tests instead of the difference, so int.MinValue against "1" gives -1
            /// rather than the wrapped result of the subtraction.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftNumber = (int)left.GetValue();
                int rightNumber = ParseInt(right);
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public static IntParseOperation Instance = new IntParseOperation();
        }

        /// <summary>
        /// Cell String row, Short column. The text is on the left, so every member swaps the
        /// operands to reuse ShortParseOperation.
        /// </summary>
        private sealed class ShortReversedParseOperation : ShortParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            /// <summary>
            /// Negates the base Compare, which for this pair is the same difference: left "10"
            /// against short 3 gives -(3 - 10) = 7, the left minus the right.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from String to Short: parses the text, records it on item, and wraps
                // the short.
                IValue result = new ValueNode((object)this.ParseShort(item));
                return result;
            }

            /// <summary>
            /// Base Compare returns a raw difference, so the negated value is a difference too, not
            /// limited to -1, 0 or 1.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new ShortReversedParseOperation Instance = new ShortReversedParseOperation();
        }

        /// <summary>
        /// Cell String row, Integer column, the swapped use of IntParseOperation.
        /// </summary>
        private sealed class IntReversedParseOperation : IntParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            /// <summary>
            /// Negating the swapped difference restores left minus right: "10" minus int 3 gives
            /// -(3 - 10) = 7.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(int)base.Subtract(right, left, source);
                return result;
            }

            /// <summary>
            /// Conversion from String to Integer, the path ConvertToCode takes for text with an
            /// integer target.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)ParseInt(item));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new IntReversedParseOperation Instance = new IntReversedParseOperation();
        }

        /// <summary>
        /// Cell Long row, String column: the right text is parsed as a long.
        /// </summary>
        private class LongParseOperation : Operation
        {
            private long Difference(IValue left, IValue right)
            {
                long result = (long)left.GetValue() - this.ParseLong(right);
                return result;
            }

            /// <summary>
            /// Parses with long.Parse on the value's ToString and records the parsed long on the
            /// operand; a failure keeps only the original message text.
            /// </summary>
            protected long ParseLong(IValue item)
            {
                try
                {
                    long parsed = long.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error parsing '" + item.GetValue() + "' as long: " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (long)left.GetValue() + this.ParseLong(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            /// <summary>
            /// Three-way tests are needed here because a long difference cannot be returned as the
            /// int result.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                long leftNumber = (long)left.GetValue();
                long rightNumber = this.ParseLong(right);
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public static LongParseOperation Instance = new LongParseOperation();
        }

        /// <summary>
        /// Cell String row, Long column; swaps and negates around LongParseOperation.
        /// </summary>
        private sealed class LongReversedParseOperation : LongParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                // Example: "10" minus long 3 runs base.Subtract(3, "10"), which gives -7, and
                // negates it to 7.
                object result = -(long)base.Subtract(right, left, source);
                return result;
            }

            /// <summary>
            /// Conversion from String to Long.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)this.ParseLong(item));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new LongReversedParseOperation Instance = new LongReversedParseOperation();
        }

        /// <summary>
        /// Cell Float row, String column: the right text is parsed as a float.
        /// </summary>
        private class FloatParseOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (float)left.GetValue() - this.ParseFloat(right);
                return result;
            }

            /// <summary>
            /// float.Parse without a format provider follows the current culture, so whether "1.5"
            /// or "1,5" is accepted depends on it. The parsed float is recorded on the operand.
            /// </summary>
            protected float ParseFloat(IValue item)
            {
                try
                {
                    float parsed = float.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error parsing '" + item.GetValue() + "' as float: " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (float)left.GetValue() + this.ParseFloat(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            /// <summary>
            /// A NaN on either side fails both tests and yields -1.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (float)left.GetValue();
                float rightNumber = this.ParseFloat(right);
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public static FloatParseOperation Instance = new FloatParseOperation();
        }

        /// <summary>
        /// Cell String row, Float column, the swapped use of FloatParseOperation.
        /// </summary>
        private sealed class FloatReversedParseOperation : FloatParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            /// <summary>
            /// Left text minus right float, obtained by negating right minus left.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(float)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from String to Float.
                IValue result = new ValueNode((object)this.ParseFloat(item));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new FloatReversedParseOperation Instance = new FloatReversedParseOperation();
        }

        /// <summary>
        /// Cell Double row, String column: the right text is parsed as a double.
        /// </summary>
        private class DoubleParseOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (double)left.GetValue() - ParseDouble(right);
                return result;
            }

            /// <summary>
            /// Same culture-dependent parse-and-record pattern as ParseFloat, using double.Parse.
            /// </summary>
            protected double ParseDouble(IValue item)
            {
                try
                {
                    double parsed = double.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error parsing '" + item.GetValue() + "' as double: " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (double)left.GetValue() + ParseDouble(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (double)left.GetValue();
                double rightNumber = ParseDouble(right);
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public static DoubleParseOperation Instance = new DoubleParseOperation();
        }

        /// <summary>
        /// Cell String row, Double column, the swapped use of DoubleParseOperation.
        /// </summary>
        private sealed class DoubleReversedParseOperation : DoubleParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            /// <summary>
            /// Conversion from String to Double: "2.5" becomes double 2.5 under a culture whose
            /// decimal separator is a dot.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)ParseDouble(item));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DoubleReversedParseOperation Instance = new DoubleReversedParseOperation();
        }

        /// <summary>
        /// Cell Long row, Float column. The long widens to float, so large longs lose precision in
        /// every member.
        /// </summary>
        private class LongFloatOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (long)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (long)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            /// <summary>
            /// Example: long 16777217 becomes float 16777216 and compares equal to float 16777216.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (long)left.GetValue();
                float rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Long to Float, rounding as Compare does.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(float)(long)item.GetValue());
                return result;
            }

            public static LongFloatOperation Instance = new LongFloatOperation();
        }

        /// <summary>
        /// Cell Long row, Double column. The long widens to double, which is exact only up to 2^53
        /// in magnitude.
        /// </summary>
        private class LongDoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (long)left.GetValue() - (double)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (long)left.GetValue() + (double)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                // Example: long 9007199254740993 becomes 9007199254740992 as a double and compares
                // equal to that double.
                double leftNumber = (long)left.GetValue();
                double rightNumber = (double)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Long to Double.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(double)(long)item.GetValue());
                return result;
            }

            public static LongDoubleOperation Instance = new LongDoubleOperation();
        }

        /// <summary>
        /// Cell Short row, Short column. Both shorts widen to int, so Add returns an int, 30000 +
        /// 30000 = 60000, and the difference never overflows.
        /// </summary>
        private sealed class ShortArithmeticOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (short)left.GetValue() - (short)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + (short)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Returns the raw difference, so 10 against 3 gives 7; only the sign orders the
            /// values.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Same kind on both sides, so the item is already in the target kind.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static ShortArithmeticOperation Instance = new ShortArithmeticOperation();
        }

        /// <summary>
        /// Cell Integer row, Integer column.
        /// </summary>
        private sealed class IntOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (int)left.GetValue() - (int)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (int)left.GetValue() + (int)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Three-way tests rather than the difference used by Subtract, so extreme values still
            /// order correctly.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftNumber = (int)left.GetValue();
                int rightNumber = (int)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static IntOperation Instance = new IntOperation();
        }

        /// <summary>
        /// Cell Short row, Integer column; the short widens to int in every member.
        /// </summary>
        private class ShortIntOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (short)left.GetValue() - (int)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + (int)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftNumber = (short)left.GetValue();
                int rightNumber = (int)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            /// <summary>
            /// Conversion from Short to Integer, exact for every short.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(int)(short)item.GetValue());
                return result;
            }

            public static ShortIntOperation Instance = new ShortIntOperation();
        }

        /// <summary>
        /// Cell Short row, Long column; every result is a long.
        /// </summary>
        private class ShortLongOperation : Operation
        {
            private long Difference(IValue left, IValue right)
            {
                long result = (short)left.GetValue() - (long)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (short)left.GetValue() + (long)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                long leftNumber = (short)left.GetValue();
                long rightNumber = (long)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Short to Long.
                IValue result = new ValueNode((object)(long)(short)item.GetValue());
                return result;
            }

            public static ShortLongOperation Instance = new ShortLongOperation();
        }

        /// <summary>
        /// Cell Integer row, Short column. Every member swaps the operands to reuse
        /// ShortIntOperation.
        /// </summary>
        private sealed class ShortIntReversedOperation : ShortIntOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            /// <summary>
            /// Example: int 10 minus short 3 runs base.Subtract(3, 10), which gives -7, and negates
            /// it to 7.
            /// </summary>
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(int)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            /// <summary>
            /// An int is not narrowed toward the Short kind; it is returned unchanged.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ShortIntReversedOperation Instance = new ShortIntReversedOperation();
        }

        /// <summary>
        /// Cell Integer row, Long column; the int widens to long.
        /// </summary>
        private class IntLongOperation : Operation
        {
            private long Difference(IValue left, IValue right)
            {
                long result = (int)left.GetValue() - (long)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (int)left.GetValue() + (long)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                long leftNumber = (int)left.GetValue();
                long rightNumber = (long)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Integer to Long.
                IValue result = new ValueNode((object)(long)(int)item.GetValue());
                return result;
            }

            public static IntLongOperation Instance = new IntLongOperation();
        }

        /// <summary>
        /// Cell Long row, Short column, the mirror of ShortLongOperation; Convert leaves the long
        /// as it is.
        /// </summary>
        private sealed class ShortLongReversedOperation : ShortLongOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(long)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ShortLongReversedOperation Instance = new ShortLongReversedOperation();
        }

        /// <summary>
        /// Cell Long row, Integer column, the mirror of IntLongOperation; Convert leaves the long
        /// as it is.
        /// </summary>
        private sealed class IntLongReversedOperation : IntLongOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(long)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new IntLongReversedOperation Instance = new IntLongReversedOperation();
        }

        /// <summary>
        /// Cell Long row, Long column.
        /// </summary>
        private sealed class LongOperation : Operation
        {
            private long Difference(IValue left, IValue right)
            {
                long result = (long)left.GetValue() - (long)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (long)left.GetValue() + (long)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Three-way tests, because a long difference cannot be returned as an int.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                long leftNumber = (long)left.GetValue();
                long rightNumber = (long)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static LongOperation Instance = new LongOperation();
        }

        /// <summary>
        /// Cell Float row, Short column, the mirror of ShortFloatOperation.
        /// </summary>
        private sealed class ShortFloatReversedOperation : ShortFloatOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                // Negates the swapped float difference: float 2.5 minus short 1 gives -(1 - 2.5) =
                // 1.5.
                object result = -(float)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ShortFloatReversedOperation Instance = new ShortFloatReversedOperation();
        }

        /// <summary>
        /// Cell Float row, Integer column; a float is not narrowed toward Integer.
        /// </summary>
        private sealed class IntFloatReversedOperation : IntFloatOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(float)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new IntFloatReversedOperation Instance = new IntFloatReversedOperation();
        }

        /// <summary>
        /// Cell Double row, Short column.
        /// </summary>
        private sealed class ShortDoubleReversedOperation : ShortDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ShortDoubleReversedOperation Instance = new ShortDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Double row, Integer column.
        /// </summary>
        private sealed class IntDoubleReversedOperation : IntDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new IntDoubleReversedOperation Instance = new IntDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Float row, Long column.
        /// </summary>
        private sealed class LongFloatReversedOperation : LongFloatOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(float)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new LongFloatReversedOperation Instance = new LongFloatReversedOperation();
        }

        /// <summary>
        /// Cell Double row, Long column.
        /// </summary>
        private sealed class LongDoubleReversedOperation : LongDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new LongDoubleReversedOperation Instance = new LongDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Float row, Float column.
        /// </summary>
        private sealed class FloatOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (float)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (float)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            /// <summary>
            /// A NaN fails both tests on either side, so Compare(NaN, 1f) and Compare(1f, NaN) both
            /// give -1.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (float)left.GetValue();
                float rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static FloatOperation Instance = new FloatOperation();
        }

        /// <summary>
        /// Cell Double row, Float column: the left value is unboxed as a double and the right as a
        /// float, which then widens to double.
        /// </summary>
        private class FloatDoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (double)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (double)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (double)left.GetValue();
                double rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static FloatDoubleOperation Instance = new FloatDoubleOperation();
        }

        /// <summary>
        /// Cell Float row, Double column: swaps the operands for FloatDoubleOperation and negates.
        /// </summary>
        private sealed class FloatDoubleReversedOperation : FloatDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Float to Double. The widening is exact, so the double shows the
                // float's binary value: 0.1f becomes about 0.100000001.
                IValue result = new ValueNode((object)(double)(float)item.GetValue());
                return result;
            }

            public static new FloatDoubleReversedOperation Instance = new FloatDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Double row, Double column.
        /// </summary>
        private sealed class DoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (double)left.GetValue() - (double)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (double)left.GetValue() + (double)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (double)left.GetValue();
                double rightNumber = (double)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static DoubleOperation Instance = new DoubleOperation();
        }

        /// <summary>
        /// Cell Decimal row, Decimal column, and base of every decimal pair. Decimal arithmetic
        /// throws OverflowException instead of wrapping.
        /// </summary>
        private class DecimalOperation : Operation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + (decimal)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - (decimal)right.GetValue();
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = (decimal)right.GetValue();
                // decimal.CompareTo compares by numeric value, so 1.0 and 1.00 are equal.
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static DecimalOperation Instance = new DecimalOperation();
        }

        /// <summary>
        /// Cell Decimal row, Long column: the left value is a decimal and the right long is turned
        /// exactly into a decimal with new decimal(long).
        /// </summary>
        private class DecimalLongOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((long)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((long)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((long)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalLongOperation Instance = new DecimalLongOperation();
        }

        /// <summary>
        /// Cell Long row, Decimal column; swaps to reuse DecimalLongOperation and negates Subtract
        /// and Compare.
        /// </summary>
        private sealed class DecimalLongReversedOperation : DecimalLongOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Long to Decimal, exact for every long.
                IValue result = new ValueNode((object)new decimal((long)item.GetValue()));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalLongReversedOperation Instance = new DecimalLongReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, Short column; the short widens through int into a decimal.
        /// </summary>
        private class DecimalShortOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((int)(short)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((int)(short)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((int)(short)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalShortOperation Instance = new DecimalShortOperation();
        }

        /// <summary>
        /// Cell Decimal row, Integer column.
        /// </summary>
        private class DecimalIntOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((int)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((int)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((int)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalIntOperation Instance = new DecimalIntOperation();
        }

        /// <summary>
        /// Cell Short row, Decimal column.
        /// </summary>
        private sealed class DecimalShortReversedOperation : DecimalShortOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Short to Decimal.
                IValue result = new ValueNode((object)new decimal((int)(short)item.GetValue()));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalShortReversedOperation Instance = new DecimalShortReversedOperation();
        }

        /// <summary>
        /// Cell Integer row, Decimal column.
        /// </summary>
        private sealed class DecimalIntReversedOperation : DecimalIntOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Integer to Decimal.
                IValue result = new ValueNode((object)new decimal((int)item.GetValue()));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalIntReversedOperation Instance = new DecimalIntReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, Float column. new decimal(float) keeps about seven significant digits
        /// and throws OverflowException for NaN, infinity or a value outside the decimal range.
        /// </summary>
        private class DecimalFloatOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((float)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((float)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((float)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalFloatOperation Instance = new DecimalFloatOperation();
        }

        /// <summary>
        /// Cell Float row, Decimal column.
        /// </summary>
        private sealed class DecimalFloatReversedOperation : DecimalFloatOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Float to Decimal, with the same rounding and overflow rules.
                IValue result = new ValueNode((object)new decimal((float)item.GetValue()));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalFloatReversedOperation Instance = new DecimalFloatReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, Double column. new decimal(double) keeps up to fifteen significant
        /// digits and throws OverflowException for NaN, infinity or a value outside the decimal
        /// range.
        /// </summary>
        private class DecimalDoubleOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((double)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((double)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((double)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalDoubleOperation Instance = new DecimalDoubleOperation();
        }

        /// <summary>
        /// Cell Double row, Decimal column.
        /// </summary>
        private sealed class DecimalDoubleReversedOperation : DecimalDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Double to Decimal.
                IValue result = new ValueNode((object)new decimal((double)item.GetValue()));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalDoubleReversedOperation Instance = new DecimalDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, String column: the right text is parsed as a decimal.
        /// </summary>
        private class DecimalParseOperation : DecimalOperation
        {
            /// <summary>
            /// decimal.Parse with the current culture; the parsed decimal is recorded on the
            /// operand, and a failure keeps only the original message text.
            /// </summary>
            protected decimal ParseDecimal(IValue item)
            {
                try
                {
                    decimal parsed = decimal.Parse(item.GetValue().ToString());
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + ParseDecimal(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - ParseDecimal(right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = ParseDecimal(right);
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new DecimalParseOperation Instance = new DecimalParseOperation();
        }

        /// <summary>
        /// Cell String row, Decimal column, the swapped use of DecimalParseOperation.
        /// </summary>
        private sealed class DecimalParseReversedOperation : DecimalParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from String to Decimal.
                IValue result = new ValueNode((object)ParseDecimal(item));
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new DecimalParseReversedOperation Instance = new DecimalParseReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, Boolean column. The boolean becomes 1 or 0 and the decimals are
        /// compared, so decimal 2 against true gives 1 and decimal 1.0 against true gives 0; Add
        /// and Subtract throw.
        /// </summary>
        private class BooleanDecimalOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = (bool)right.GetValue() ? new decimal(1) : new decimal(0);
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Only a decimal numerically equal to 1, such as 1 or 1.00, converts to true.
                bool flag = decimal.Compare((decimal)item.GetValue(), new decimal(1)) == 0;
                IValue result = new ValueNode((object)flag);
                return result;
            }

            public static BooleanDecimalOperation Instance = new BooleanDecimalOperation();
        }

        /// <summary>
        /// Cell Boolean row, Decimal column; swaps and negates, and Convert keeps the boolean.
        /// </summary>
        private sealed class BooleanDecimalNegatedOperation : BooleanDecimalOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new BooleanDecimalNegatedOperation Instance = new BooleanDecimalNegatedOperation();
        }

        /// <summary>
        /// Cell Byte row, Byte column. Bytes widen to int, so Add returns an int, 200 + 100 = 300,
        /// and the difference lies in -255..255.
        /// </summary>
        private sealed class ByteOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (byte)left.GetValue() - (byte)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (byte)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Returns the raw difference; only its sign orders the values.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static ByteOperation Instance = new ByteOperation();
        }

        /// <summary>
        /// Cell Byte row, Short column; both widen to int.
        /// </summary>
        private class ByteShortOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (byte)left.GetValue() - (short)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (short)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Byte to Short.
                IValue result = new ValueNode((object)(short)(byte)item.GetValue());
                return result;
            }

            public static ByteShortOperation Instance = new ByteShortOperation();
        }

        /// <summary>
        /// Cell Byte row, Integer column.
        /// </summary>
        private class ByteIntOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (byte)left.GetValue() - (int)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (int)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftNumber = (byte)left.GetValue();
                int rightNumber = (int)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Byte to Integer.
                IValue result = new ValueNode((object)(int)(byte)item.GetValue());
                return result;
            }

            public static ByteIntOperation Instance = new ByteIntOperation();
        }

        /// <summary>
        /// Cell Byte row, Long column.
        /// </summary>
        private class ByteLongOperation : Operation
        {
            private long Difference(IValue left, IValue right)
            {
                long result = (byte)left.GetValue() - (long)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (long)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                long leftNumber = (byte)left.GetValue();
                long rightNumber = (long)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(long)(byte)item.GetValue());
                return result;
            }

            public static ByteLongOperation Instance = new ByteLongOperation();
        }

        /// <summary>
        /// Cell Byte row, Float column; every byte is exact as a float.
        /// </summary>
        private class ByteFloatOperation : Operation
        {
            private float Difference(IValue left, IValue right)
            {
                float result = (byte)left.GetValue() - (float)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (float)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = this.Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                float leftNumber = (byte)left.GetValue();
                float rightNumber = (float)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(float)(byte)item.GetValue());
                return result;
            }

            public static ByteFloatOperation Instance = new ByteFloatOperation();
        }

        /// <summary>
        /// Cell Byte row, Double column.
        /// </summary>
        private class ByteDoubleOperation : Operation
        {
            private double Difference(IValue left, IValue right)
            {
                double result = (byte)left.GetValue() - (double)right.GetValue();
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + (double)right.GetValue();
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                double leftNumber = (byte)left.GetValue();
                double rightNumber = (double)right.GetValue();
                int result = leftNumber == rightNumber ? 0 : leftNumber > rightNumber ? 1 : -1;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = new ValueNode((object)(double)(byte)item.GetValue());
                return result;
            }

            public static ByteDoubleOperation Instance = new ByteDoubleOperation();
        }

        /// <summary>
        /// Cell Short row, Byte column; swaps the operands to reuse ByteShortOperation.
        /// </summary>
        private sealed class ByteShortReversedOperation : ByteShortOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(int)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteShortReversedOperation Instance = new ByteShortReversedOperation();
        }

        /// <summary>
        /// Cell Integer row, Byte column.
        /// </summary>
        private sealed class ByteIntReversedOperation : ByteIntOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(int)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteIntReversedOperation Instance = new ByteIntReversedOperation();
        }

        /// <summary>
        /// Cell Long row, Byte column.
        /// </summary>
        private sealed class ByteLongReversedOperation : ByteLongOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(long)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteLongReversedOperation Instance = new ByteLongReversedOperation();
        }

        /// <summary>
        /// Cell Float row, Byte column.
        /// </summary>
        private sealed class ByteFloatReversedOperation : ByteFloatOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(float)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteFloatReversedOperation Instance = new ByteFloatReversedOperation();
        }

        /// <summary>
        /// Cell Double row, Byte column.
        /// </summary>
        private sealed class ByteDoubleReversedOperation : ByteDoubleOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(double)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteDoubleReversedOperation Instance = new ByteDoubleReversedOperation();
        }

        /// <summary>
        /// Cell Decimal row, Byte column: the left value is a decimal and the right byte widens
        /// through int.
        /// </summary>
        private class ByteDecimalOperation : DecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() + new decimal((int)(byte)right.GetValue());
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = (decimal)left.GetValue() - new decimal((int)(byte)right.GetValue());
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                decimal leftNumber = (decimal)left.GetValue();
                decimal rightNumber = new decimal((int)(byte)right.GetValue());
                int result = leftNumber.CompareTo(rightNumber);
                return result;
            }

            public static new ByteDecimalOperation Instance = new ByteDecimalOperation();
        }

        /// <summary>
        /// Cell Byte row, Decimal column.
        /// </summary>
        private sealed class ByteDecimalReversedOperation : ByteDecimalOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(decimal)base.Subtract(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Byte to Decimal: byte 255 becomes decimal 255.
                decimal number = new decimal((int)(byte)item.GetValue());
                IValue result = new ValueNode((object)number);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public static new ByteDecimalReversedOperation Instance = new ByteDecimalReversedOperation();
        }

        /// <summary>
        /// Cell Byte row, String column: the right text is parsed as a byte.
        /// </summary>
        private class ByteParseOperation : Operation
        {
            private int Difference(IValue left, IValue right)
            {
                int result = (byte)left.GetValue() - ParseByte(right);
                return result;
            }

            /// <summary>
            /// NumberStyles.Integer allows surrounding white space and a leading sign, but the
            /// value must still fit 0..255, so " 42 " parses while "-1" and "256" throw. The parsed
            /// byte is recorded on the operand.
            /// </summary>
            protected byte ParseByte(IValue item)
            {
                try
                {
                    byte parsed = byte.Parse(item.GetValue().ToString(), NumberStyles.Integer);
                    item.SetConvertedValue((object)parsed);
                    return parsed;
                }
                catch (Exception ex)
                {
                    throw new Exception("Parsing error " + ex.Message);
                }
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = (byte)left.GetValue() + ParseByte(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Difference(left, right);
                return result;
            }

            /// <summary>
            /// Raw difference: byte 5 against "7" gives -2.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = Difference(left, right);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static ByteParseOperation Instance = new ByteParseOperation();
        }

        /// <summary>
        /// Cell String row, Byte column.
        /// </summary>
        private sealed class ByteParseReversedOperation : ByteParseOperation
        {
            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = base.Add(right, left, source);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = -(int)base.Subtract(right, left, source);
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from String to Byte.
                IValue result = new ValueNode((object)ParseByte(item));
                return result;
            }

            public static new ByteParseReversedOperation Instance = new ByteParseReversedOperation();
        }

        /// <summary>
        /// Cell Byte row, Boolean column: zero is false and any other byte counts as 1 in Compare.
        /// </summary>
        private class ByteBooleanOperation : UncastableOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int leftFlag = (byte)left.GetValue() == 0 ? 0 : 1;
                int rightFlag = (bool)right.GetValue() ? 1 : 0;
                int result = leftFlag - rightFlag;
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Unlike the other numeric pairs, every non-zero byte converts to true, so byte 5
                // becomes true.
                IValue result = new ValueNode((object)!((byte)item.GetValue() == 0));
                return result;
            }

            public static ByteBooleanOperation Instance = new ByteBooleanOperation();
        }

        /// <summary>
        /// Cell Boolean row, Byte column.
        /// </summary>
        private sealed class ByteBooleanNegatedOperation : ByteBooleanOperation
        {
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                int result = -base.Compare(right, left, source);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static new ByteBooleanNegatedOperation Instance = new ByteBooleanNegatedOperation();
        }

        /// <summary>
        /// Cell Binary row, Binary column only; a binary value against any other kind goes to
        /// ObjectOperation.
        /// </summary>
        private sealed class ByteArrayOperation : ObjectOperation
        {
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            /// <summary>
            /// Orders by length first, so a shorter array sorts before a longer one whatever their
            /// contents; arrays of equal length are compared byte by byte as unsigned values up to
            /// the first difference. {1, 2} against {0, 0, 0} gives -1, {1, 5} against {1, 3} gives
            /// 2, and two empty arrays give 0.
            /// </summary>
            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                byte[] leftBytes = (byte[])left.GetValue();
                byte[] rightBytes = (byte[])right.GetValue();
                int leftLength = leftBytes.Length;
                int rightLength = rightBytes.Length;
                int result;
                if (leftLength != rightLength)
                {
                    result = leftLength - rightLength;
                }
                else
                {
                    int difference = 0;
                    int index = 0;
                    // The loop stops at the first non-zero difference, which becomes the result.
                    while (difference == 0 && index < leftLength)
                    {
                        difference = leftBytes[index] - rightBytes[index];
                        index++;
                    }
                    result = difference;
                }
                return result;
            }

            /// <summary>
            /// Converting binary toward the Binary kind yields an int hash, not bytes: starting at
            /// 1, each byte is folded in as 31 * hash + b, wrapping on overflow unless overflow
            /// checking is on. {1, 2} gives 31 + 1 = 32, then 31 * 32 + 2 = 994; an empty array
            /// gives 1.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                byte[] bytes = (byte[])item.GetValue();
                int hash = 1;
                foreach (byte b in bytes)
                {
                    hash = 31 * hash + b;
                }
                IValue result = new ValueNode((object)hash);
                return result;
            }

            public static new ByteArrayOperation Instance = new ByteArrayOperation();
        }

        /// <summary>
        /// Cell Time row, Time column. The ordering comes from TimeValue.CompareTo2; Subtract
        /// returns that result and Add returns null, which the static Add wraps as a null value.
        /// </summary>
        private sealed class TimeOperation : Operation
        {
            private int CompareTimes(TimeValue left, TimeValue right)
            {
                int result = left.CompareTo2(right);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                TimeValue leftTime = (TimeValue)left.GetValue();
                TimeValue rightTime = (TimeValue)right.GetValue();
                int result = CompareTimes(leftTime, rightTime);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static TimeOperation Instance = new TimeOperation();
        }

        /// <summary>
        /// Cell Time row, String column: the right text is parsed as a time.
        /// </summary>
        private class TimeLiteralOperation : Operation
        {
            /// <summary>
            /// Always passes code 17 to source.DU(true).q, throws when nothing is returned, and
            /// turns the DateTimeValue into a TimeValue through ToTimeValue.
            /// </summary>
            protected TimeValue ParseTime(IValue item, ComparerSource source)
            {
                object raw = item.GetValue();
                string text = System.Convert.ToString(raw);
                DateTimeValue parsed = (DateTimeValue)source.DU(true).q(text, 17, 0);
                if (parsed == null)
                {
                    throw new Exception("Wrong time literal.");
                }
                TimeValue result = ValueBase.ToTimeValue(parsed);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                TimeValue leftTime = (TimeValue)left.GetValue();
                TimeValue parsed = ParseTime(right, source);
                // The parsed time is recorded on the right operand before comparing.
                right.SetConvertedValue(parsed);
                int result = leftTime.CompareTo2(parsed);
                return result;
            }

            /// <summary>
            /// A time is not formatted toward the String kind; the item is returned.
            /// </summary>
            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static TimeLiteralOperation Instance = new TimeLiteralOperation();
        }

        /// <summary>
        /// Cell String row, Time column: the left operand is the text, and the parsed time is
        /// recorded on it.
        /// </summary>
        private sealed class TimeLiteralReversedOperation : TimeLiteralOperation
        {
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                TimeValue parsed = ParseTime(left, source);
                TimeValue rightTime = (TimeValue)right.GetValue();
                left.SetConvertedValue(parsed);
                int result = parsed.CompareTo2(rightTime);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from String to Time; the result is built with the three-argument
                // ValueNode constructor, passing 17 and false.
                IValue result = new ValueNode((object)ParseTime(item, source), 17, false);
                return result;
            }

            public static new TimeLiteralReversedOperation Instance = new TimeLiteralReversedOperation();
        }

        /// <summary>
        /// Cell Time row, Date column: the right DateTime is reduced to a TimeValue and compared
        /// with the left time.
        /// </summary>
        private class DateTimeToTimeOperation : Operation
        {
            /// <summary>
            /// Wraps the DateTime in a DateTimeValue so ToTimeValue can read its FV, FE, FS and FI
            /// components; nothing else of the DateTime takes part.
            /// </summary>
            protected TimeValue ConvertDateTime(IValue item)
            {
                DateTime dateTime = (DateTime)item.GetValue();
                DateTimeValue wrapped = new DateTimeValue(dateTime);
                TimeValue result = ValueBase.ToTimeValue(wrapped);
                return result;
            }

            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                TimeValue leftTime = (TimeValue)left.GetValue();
                TimeValue converted = ConvertDateTime(right);
                // The reduced time is recorded on the right operand before comparing.
                right.SetConvertedValue(converted);
                int result = leftTime.CompareTo2(converted);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                IValue result = item;
                return result;
            }

            public static DateTimeToTimeOperation Instance = new DateTimeToTimeOperation();
        }

        /// <summary>
        /// Cell Date row, Time column: the left DateTime is reduced to a time.
        /// </summary>
        private sealed class DateTimeToTimeReversedOperation : DateTimeToTimeOperation
        {
            public override object Subtract(IValue left, IValue right, ComparerSource source)
            {
                object result = Compare(left, right, source);
                return result;
            }

            public override object Add(IValue left, IValue right, ComparerSource source)
            {
                object result = null;
                return result;
            }

            public override int Compare(IValue left, IValue right, ComparerSource source)
            {
                TimeValue converted = ConvertDateTime(left);
                TimeValue rightTime = (TimeValue)right.GetValue();
                left.SetConvertedValue(converted);
                int result = converted.CompareTo2(rightTime);
                return result;
            }

            public override IValue Convert(IValue item, int typeCode, ComparerSource source)
            {
                // Conversion from Date to Time, built with the same three-argument ValueNode
                // constructor as the time literal path.
                IValue result = new ValueNode((object)ConvertDateTime(item), 17, false);
                return result;
            }

            public static new DateTimeToTimeReversedOperation Instance = new DateTimeToTimeReversedOperation();
        }

        /// <summary>
        /// Closed set of value kinds. With a private constructor, only the thirteen static
        /// instances below exist, and each takes the next counter value in declaration order, so
        /// Byte is 0 and Empty is 12. These codes index the operations table, so the order here
        /// must match it.
        /// </summary>
        public sealed class DataTypeKind : IComparable<ValueBase.DataTypeKind>
        {
            /// <summary>
            /// Declared before the instances so that it already holds 0 when the first instance
            /// reads it; static field initializers run in textual order.
            /// </summary>
            private static int counter = 0;
            private int code = 0;

            private DataTypeKind()
            {
                code = counter++;
            }

            public int GetCode()
            {
                int result = code;
                return result;
            }

            public int CompareTo(ValueBase.DataTypeKind other)
            {
                // Orders kinds by code; the subtraction cannot overflow since codes lie in 0..12.
                int result = code - other.code;
                return result;
            }

            public static ValueBase.DataTypeKind Byte = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Short = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Integer = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Long = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Float = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Double = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind String = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Boolean = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Date = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Decimal = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Binary = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Time = new ValueBase.DataTypeKind();
            public static ValueBase.DataTypeKind Empty = new ValueBase.DataTypeKind();
        }

        /// <summary>
        /// Shared default instances returned by DefaultValueFor; every caller gets the same object
        /// for a given code.
        /// </summary>
        private sealed class DefaultValues
        {
            public static IValue ByteZero;
            public static IValue ShortZero;
            public static IValue IntegerZero;
            public static IValue LongZero;
            public static IValue FloatZero;
            public static IValue DoubleZero;
            public static IValue EmptyString;
            public static IValue TrueValue;
            public static IValue CurrentDateTime;
            public static IValue DecimalZero;
            public static IValue EmptyBytes;
            public static IValue ZeroTime;
            public static IValue NullValue;

            /// <summary>
            /// Runs once, on the first use of DefaultValues, so CurrentDateTime keeps the
            /// DateTime.Now of that moment for the rest of the process.
            /// </summary>
            static DefaultValues()
            {
                ByteZero = new ValueNode((object)(byte)0);
                ShortZero = new ValueNode((object)(short)0);
                IntegerZero = new ValueNode((object)0);
                LongZero = new ValueNode((object)0L);
                FloatZero = new ValueNode((object)0f);
                DoubleZero = new ValueNode((object)0d);
                EmptyString = new ValueNode((object)"");
                TrueValue = new ValueNode((object)true);
                CurrentDateTime = new ValueNode((object)DateTime.Now);
                DecimalZero = new ValueNode((object)new decimal(0));
                // A one-element array whose single byte is zero.
                EmptyBytes = new ValueNode((object)new byte[1]);
                // All four components passed to FromComponents are 0.
                ZeroTime = new ValueNode((object)TimeValue.FromComponents(0, 0, 0, 0));
                // Holds null, so IsNull is true and the kind is Empty, code 12.
                NullValue = new ValueNode((object)null);
            }
        }
    }
}
