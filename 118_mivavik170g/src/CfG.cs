/*
 * Holds one boxed value whose runtime type fixes one of eleven kinds, and converts, adds,
 * subtracts and compares such values through an eleven-by-eleven table of handlers indexed by left
 * kind and right kind. KindOf classifies each stored value, aT exposes that class as a row or
 * column number, and d, i, q and TX route through the table to the nested handlers. Null values
 * are screened out before any lookup. Most mixed-type handlers are written for one operand order
 * and mirrored by a subclass that swaps the operands and negates the result. The table's order
 * must match the MO declaration order, which fixes the indices.
 */
namespace mivavik170g
{
    using System;

    /// <summary>
    /// Subclasses supply only aa; this base owns the payload and its kind, and both must change
    /// together so that every table lookup uses the row that matches the value actually stored.
    /// </summary>
    internal abstract class CfG : Cfm
    {
        /// <summary>
        /// Cached classification of value. Its index picks the table row when this object is the
        /// left operand and the column when it is the right one. It stays in step with value only
        /// because every write after construction goes through SetValue.
        /// </summary>
        private MO kind;
        /// <summary>
        /// Rows are indexed by the left operand's kind and columns by the right operand's kind, or
        /// by the target kind in d. The indices are 0 byte, 1 short, 2 int, 3 long, 4 float, 5
        /// double, 6 string, 7 bool, 8 DateTime, 9 decimal and 10 null or any other type, matching
        /// both KindOf and the MO declaration order.
        /// </summary>
        private static Operation[][] operations;
        /// <summary>
        /// The boxed payload. Null marks the empty value that aS reports, and its kind is then
        /// index 10.
        /// </summary>
        private object value;

        /// <summary>
        /// Builds the table once, before the class is first used. Each cell holds a shared handler
        /// singleton with no instance state, so one object serves every pair of values of that kind
        /// combination.
        /// </summary>
        static CfG()
        {
            // Cell [row][column] handles left kind row against right kind column; for example, an
            // int on the left and a double on the right gives table[2][5], IntDoubleOp. DateTime
            // pairs only with string, through StringDateOp in row 6 and DateStringOp in row 8;
            // every other DateTime cell, the bool-against-bool cell and column 10 fall back to
            // DefaultOp.
            Operation[][] table = new Operation[][] {
                new Operation[] { ByteByteOp.Instance, ByteShortOp.Instance, ByteIntOp.Instance, ByteLongOp.Instance, ByteFloatOp.Instance, ByteDoubleOp.Instance, ByteStringOp.Instance, ByteBoolOp.Instance, DefaultOp.Instance, ByteDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { ShortByteOp.Instance, ShortShortOp.Instance, ShortIntOp.Instance, ShortLongOp.Instance, ShortFloatOp.Instance, ShortDoubleOp.Instance, ShortStringOp.Instance, ShortBoolOp.Instance, DefaultOp.Instance, ShortDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { IntByteOp.Instance, IntShortOp.Instance, IntIntOp.Instance, IntLongOp.Instance, IntFloatOp.Instance, IntDoubleOp.Instance, IntStringOp.Instance, IntBoolOp.Instance, DefaultOp.Instance, IntDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { LongByteOp.Instance, LongShortOp.Instance, LongIntOp.Instance, LongLongOp.Instance, LongFloatOp.Instance, LongDoubleOp.Instance, LongStringOp.Instance, LongBoolOp.Instance, DefaultOp.Instance, LongDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { FloatByteOp.Instance, FloatShortOp.Instance, FloatIntOp.Instance, FloatLongOp.Instance, FloatFloatOp.Instance, FloatDoubleOp.Instance, FloatStringOp.Instance, FloatBoolOp.Instance, DefaultOp.Instance, FloatDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { DoubleByteOp.Instance, DoubleShortOp.Instance, DoubleIntOp.Instance, DoubleLongOp.Instance, DoubleFloatOp.Instance, DoubleDoubleOp.Instance, DoubleStringOp.Instance, DoubleBoolOp.Instance, DefaultOp.Instance, DoubleDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { StringByteOp.Instance, StringShortOp.Instance, StringIntOp.Instance, StringLongOp.Instance, StringFloatOp.Instance, StringDoubleOp.Instance, StringStringOp.Instance, StringBoolOp.Instance, StringDateOp.Instance, StringDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { BoolByteOp.Instance, BoolShortOp.Instance, BoolIntOp.Instance, BoolLongOp.Instance, BoolFloatOp.Instance, BoolDoubleOp.Instance, BoolStringOp.Instance, DefaultOp.Instance, DefaultOp.Instance, BoolDecimalOp.Instance, DefaultOp.Instance },
                new Operation[] { DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DateStringOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance, DefaultOp.Instance },
                new Operation[] { DecimalByteOp.Instance, DecimalShortOp.Instance, DecimalIntOp.Instance, DecimalLongOp.Instance, DecimalFloatOp.Instance, DecimalDoubleOp.Instance, DecimalStringOp.Instance, DecimalBoolOp.Instance, DefaultOp.Instance, DecimalDecimalOp.Instance, DefaultOp.Instance },
                new Operation[11] };
            // Row 10 serves non-null values of a type KindOf does not recognise. It starts as an
            // array of nulls and is filled with DefaultOp here, because a null cell would make any
            // lookup through it throw NullReferenceException.
            table[10][0] = DefaultOp.Instance;
            table[10][1] = DefaultOp.Instance;
            table[10][2] = DefaultOp.Instance;
            table[10][3] = DefaultOp.Instance;
            table[10][4] = DefaultOp.Instance;
            table[10][5] = DefaultOp.Instance;
            table[10][6] = DefaultOp.Instance;
            table[10][7] = DefaultOp.Instance;
            table[10][8] = DefaultOp.Instance;
            table[10][9] = DefaultOp.Instance;
            table[10][10] = DefaultOp.Instance;
            operations = table;
        }

        /// <summary>
        /// Runs SetValue, so kind is set from the start and aT is usable as soon as construction
        /// ends.
        /// </summary>
        protected CfG(object initialValue)
        {
            this.value = null;
            Hv dateValue = initialValue as Hv;
            if (dateValue != null)
            {
                // An Hv argument is replaced by the result of its Kp call before the kind is
                // computed, so the stored kind comes from that result rather than from the Hv. Any
                // other argument, including null, is stored as given.
                initialValue = dateValue.Kp();
            }
            this.SetValue(initialValue);
        }

        /// <summary>
        /// Each subclass supplies this number. The date handlers pass the DateTime operand's aa
        /// result as the type argument of ParseDate, where it chooses the parse mode.
        /// </summary>
        public abstract int aa();

        /// <summary>
        /// Returns the kind index, 0 to 10, that the static operations use as a table row or
        /// column. For example, a stored long gives 3 and a null value gives 10.
        /// </summary>
        public int aT()
        {
            int index = this.kind.A();
            return index;
        }

        /// <summary>
        /// Returns the stored boxed object itself. The handlers unbox it with exact-type casts,
        /// which is why a value stored as int must be reached through an int row or column and
        /// never through a long one.
        /// </summary>
        public virtual object aV()
        {
            object result = this.value;
            return result;
        }

        /// <summary>
        /// A null value hashes to -1; otherwise the payload's own hash is used. An int 5 and a long
        /// 5 both hash to 5, which matches TX treating them as equal through IntLongOp.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this.aS() ? -1 : this.value.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Tests the boxed type one case at a time. A boxed value matches only its own exact type,
        /// so an int is never classed as a long. Null and every type not listed, such as char, fall
        /// to MO.y, index 10, whose row and column are all DefaultOp.
        /// </summary>
        private static MO KindOf(object candidate)
        {
            if (candidate == null)
            {
                return MO.y;
            }
            if (candidate is long)
            {
                return MO.x;
            }
            if (candidate is int)
            {
                return MO.T;
            }
            if (candidate is double)
            {
                return MO.r;
            }
            if (candidate is float)
            {
                return MO.C;
            }
            if (candidate is bool)
            {
                return MO.d;
            }
            if (candidate is string)
            {
                return MO.bdm;
            }
            if (candidate is DateTime)
            {
                return MO.B;
            }
            if (candidate is short)
            {
                return MO.O;
            }
            if (candidate is byte)
            {
                return MO.P;
            }
            if (candidate is decimal)
            {
                return MO.F;
            }
            return MO.y;
        }

        /// <summary>
        /// Converts source toward the kind targetKind by using the cell [source kind][targetKind].
        /// targetType is passed on to ConvertTo, where only StringDateOp reads it. A null source or
        /// null value is returned unchanged. For example, a string "42" with targetKind 2 reaches
        /// StringIntOp and becomes a Cff holding int 42, while an int with targetKind 1 reaches
        /// IntShortOp and comes back as the same object, still an int.
        /// </summary>
        public static Cfm d(Cfm source, int targetKind, int targetType)
        {
            try
            {
                if ((source == null) || source.aS())
                {
                    return source;
                }
                // targetKind must lie in 0 to 10; any other number throws
                // IndexOutOfRangeException, which the catch below wraps like any handler failure.
                return operations[source.aT()][targetKind].ConvertTo(source, targetType);
            }
            catch (Exception exception)
            {
                // The message names the runtime type of the source value and keeps the original
                // exception as the inner exception, so the handler's own message stays available.
                string str = "Cannot convert value of type " + source.aV().GetType().ToString() + " [" + exception.Message + "]";
                Exception innerException = new Exception(str, exception);
                throw innerException;
            }
        }

        /// <summary>
        /// Subtracts right from left through the cell [left kind][right kind] and wraps the boxed
        /// result in a new Cff; if either value is null the result is a Cff holding null. Both
        /// references must be non-null, since aS is called on each of them. The result type follows
        /// C# promotion: short 5 minus short 7 gives int -2. In DefaultOp cells the result is a
        /// CompareTo value, so two DateTimes give a comparison result rather than a time span.
        /// </summary>
        public static Cfm i(Cfm left, Cfm right)
        {
            if (!(left.aS() || (right.aS())))
            {
                return new Cff(operations[left.aT()][right.aT()].Subtract(left, right));
            }
            return new Cff(null);
        }

        /// <summary>
        /// Adds through the same cell that i would use. DefaultOp, StringDateOp and DateStringOp
        /// cells give null and so a null-valued Cff, while mixed bool cells throw from
        /// NoArithmeticOp. Two strings concatenate, and a number plus a numeric string parses the
        /// string: int 2 plus "3" gives int 5.
        /// </summary>
        public static Cfm q(Cfm left, Cfm right)
        {
            if (!(left.aS() || (right.aS())))
            {
                return new Cff(operations[left.aT()][right.aT()].Add(left, right));
            }
            return new Cff(null);
        }

        /// <summary>
        /// True when no value is held. d, i, q, TX and GetHashCode all test this before touching
        /// the payload, so no handler is ever given a null value by them.
        /// </summary>
        public virtual bool aS()
        {
            bool isNull = this.value == null;
            return isNull;
        }

        /// <summary>
        /// Replaces the value and recomputes the kind, so later lookups follow the new type:
        /// storing a string into an object that held an int moves it from row 2 to row 6. Unlike
        /// the constructor, this does not unwrap an Hv, so an Hv stored here gets kind 10.
        /// </summary>
        public virtual void TN(object newValue)
        {
            this.SetValue(newValue);
        }

        /// <summary>
        /// Does nothing in this class. The string parse helpers and the date and bool comparers
        /// call it on an operand with the value they parsed from it, so a subclass that overrides
        /// it receives that parsed value; here the operand keeps its original string.
        /// </summary>
        public virtual void TO(object newValue)
        {
        }

        /// <summary>
        /// Equal when TX returns 0, so values of different kinds can be equal: int 3 and double 3.0
        /// compare as 0 through IntDoubleOp. Exceptions from TX propagate, so comparing an int with
        /// a DateTime throws instead of returning false.
        /// </summary>
        public virtual bool Equals(Cfm other)
        {
            bool equal = this.TX(other) == 0;
            return equal;
        }

        /// <summary>
        /// Returns a signed ordering of this against other. Null handling comes first; after that
        /// the cell [this kind][other kind] decides. Numeric and numeric-string cells return -1, 0
        /// or 1, while bool and DefaultOp cells can return other magnitudes, so callers should test
        /// only the sign of the result.
        /// </summary>
        public virtual int TX(Cfm other)
        {
            try
            {
                if ((other == null) || other.aS())
                {
                    // Two null values compare as 0, so Equals holds between any two empty values
                    // whatever their subclasses.
                    if (this.aS())
                    {
                        return 0;
                    }
                    // int.MaxValue: a non-null value always sorts after a null one.
                    return 2147483647;
                }
                if (this.aS())
                {
                    // This is -int.MaxValue rather than int.MinValue, so the value can be negated
                    // without overflow.
                    return -2147483647;
                }
                return operations[this.aT()][other.aT()].Compare(this, other);
            }
            catch (Exception exception)
            {
                // Both values are non-null by this point, so the two aV calls have objects to
                // describe; the message names the other operand's type first, then this one's.
                string str = "Cannot compare data type of " + other.aV().GetType().ToString() + " to " + this.aV().GetType().ToString() + " [" + exception.Message + "]";
                Exception innerException = new Exception(str, exception);
                throw innerException;
            }
        }

        /// <summary>
        /// The one place that writes kind and value together; any write to value that skipped it
        /// would leave aT pointing at the wrong table row.
        /// </summary>
        private void SetValue(object newValue)
        {
            this.kind = KindOf(newValue);
            this.value = newValue;
        }

        /// <summary>
        /// Maps a type code to a shared default instance: 11 gives IntZero, 0x10 gives EmptyString,
        /// codes 5, 6 and 0x11 all give Now, and any code not listed, such as 4, gives the
        /// null-valued Null. The same objects are returned on every call, so callers must not
        /// change them through TN.
        /// </summary>
        public static Cfm W(int typeCode)
        {
            int num = typeCode;
            switch (num)
            {
                case 2:
                    return Defaults.ByteZero;
                case 3:
                    return Defaults.True;
                case 5:
                    // Now holds the moment at which the static fields of Defaults were
                    // initialised, which happens no later than their first use; every later call
                    // returns that same moment, not the time of the call.
                    return Defaults.Now;
                case 6:
                    return Defaults.Now;
                case 7:
                    return Defaults.DecimalZero;
                case 8:
                    return Defaults.DoubleZero;
                case 10:
                    return Defaults.ShortZero;
                case 11:
                    return Defaults.IntZero;
                case 12:
                    return Defaults.LongZero;
                case 15:
                    return Defaults.FloatZero;
                case 0x10:
                    return Defaults.EmptyString;
                case 0x11:
                    return Defaults.Now;
            }
            return Defaults.Null;
        }

        /// <summary>
        /// Divides a numeric value by divisor. Float, double, short, int, long and byte values are
        /// divided as double, so int 7 with divisor 2 gives 3.5 rather than 3; a decimal is divided
        /// as decimal, so 7M gives 3.5M. A null source, a null value, a zero divisor or a
        /// non-numeric value such as a string, bool or DateTime all return CfI.H.
        /// </summary>
        public static Cfm u(Cfm source, long divisor)
        {
            if (((source != null) && !(source.aS())) && (divisor != 0L))
            {
                object obj2 = source.aV();
                if (obj2 is float)
                {
                    // The float is promoted to double before dividing, so the quotient carries
                    // double precision rather than float precision.
                    return new Cff((double)(((float)obj2) / ((double)divisor)));
                }
                if (obj2 is double)
                {
                    return new Cff(((double)obj2) / ((double)divisor));
                }
                if (obj2 is short)
                {
                    return new Cff((double)(((short)obj2) / ((double)divisor)));
                }
                if (obj2 is int)
                {
                    return new Cff((double)(((int)obj2) / ((double)divisor)));
                }
                if (obj2 is long)
                {
                    return new Cff((double)(((long)obj2) / ((double)divisor)));
                }
                if (obj2 is byte)
                {
                    return new Cff((double)(((byte)obj2) / ((double)divisor)));
                }
                if (obj2 is decimal)
                {
                    // divisor converts implicitly from long to decimal. Because it is a non-zero
                    // whole number, the quotient's magnitude never exceeds the dividend's, so this
                    // division cannot leave decimal's range.
                    return new Cff(((decimal)obj2) / divisor);
                }
            }
            return CfI.H;
        }

        #region Nested type: Operation

        /// <summary>
        /// Contract for one cell of the table. Add and Subtract return a boxed result whose type
        /// follows C# promotion, ConvertTo returns either a new Cff holding the converted value or
        /// the input itself, and Compare returns a signed int. Implementations unbox with
        /// exact-type casts, so each one must be reached only through its own cell.
        /// </summary>
        private abstract class Operation
        {
            public abstract object Add(Cfm left, Cfm right);
            public abstract Cfm ConvertTo(Cfm value, int type);
            public abstract object Subtract(Cfm left, Cfm right);
            public abstract int Compare(Cfm left, Cfm right);
        }

        #endregion

        #region Nested type: DefaultOp

        /// <summary>
        /// Fallback for cells with no dedicated handler: unrecognised types, DateTime against
        /// anything but a string, and bool against bool. Adding gives null, converting returns the
        /// input, and subtraction serves as a comparison.
        /// </summary>
        private class DefaultOp : Operation
        {
            public static DefaultOp Instance = new DefaultOp();

            /// <summary>
            /// Null makes q return a null-valued Cff, so adding two dates or two bools yields an
            /// empty value rather than an error.
            /// </summary>
            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = null;
                return obj2;
            }

            /// <summary>
            /// Returning the input means d leaves the value in its own kind; a DateTime asked for
            /// kind 2 stays a DateTime.
            /// </summary>
            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// Requires the two runtime types to be equal or related by inheritance, otherwise it
            /// throws. The result is then an ordering rather than a difference: CompareTo when both
            /// values are IComparable, so true against false gives 1, or else the difference of the
            /// two hash codes, which wraps around in an unchecked context.
            /// </summary>
            public override object Subtract(Cfm left, Cfm right)
            {
                object leftValue = left.aV();
                object rightValue = right.aV();
                // IsAssignableFrom in either direction accepts equal types and base-derived pairs;
                // for boxed value types only identical types pass, so int against DateTime throws
                // here.
                if (!(((leftValue.GetType().IsAssignableFrom(rightValue.GetType())) || (rightValue.GetType().IsAssignableFrom(leftValue.GetType())))))
                {
                    throw new Exception("Impossible to cast type of " + leftValue.GetType().ToString() + " to " + rightValue.GetType().ToString() + " for value '" + leftValue.ToString() + "'");
                }
                if ((leftValue is IComparable) && (rightValue is IComparable))
                {
                    return ((IComparable)leftValue).CompareTo(rightValue);
                }
                return (leftValue.GetHashCode() - rightValue.GetHashCode());
            }

            /// <summary>
            /// Unboxes Subtract's result as int; both paths of Subtract above return an int, so the
            /// cast holds for every subclass that keeps this Subtract.
            /// </summary>
            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                return num;
            }
        }

        #endregion

        #region Nested type: StringDateOp

        /// <summary>
        /// String on the left, DateTime on the right. Conversion and comparison parse the string
        /// into a DateTime. Add and Subtract come from DefaultOp, so adding gives null and
        /// subtracting throws, because string and DateTime are unrelated types.
        /// </summary>
        private class StringDateOp : DefaultOp
        {
            public static StringDateOp Instance = new StringDateOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                // The parsed DateTime is wrapped in a new Cff, so d turns a date string into a
                // date value.
                Cfm cfm = new Cff(this.ParseDate(value, type));
                return cfm;
            }

            /// <summary>
            /// Formats the operand with Convert.ToString, parses the text through Cqb.h(true).n,
            /// casts the result to Hv and takes its Kp value as the DateTime. Shared with
            /// DateStringOp, which parses the string on the other side.
            /// </summary>
            protected DateTime ParseDate(Cfm value, int type)
            {
                object obj2 = value.aV();
                string str = Convert.ToString(obj2);
                // Only the choice between 17 and 6 depends on type: 17 passes through and every
                // other value, including 6 itself, becomes 6. The last argument is always 0.
                Hv hv = (Hv)Cqb.h(true).n(str, (type == 17) ? 17 : 6, 0);
                DateTime time = hv.Kp();
                return time;
            }

            /// <summary>
            /// Parses the left string using the right operand's aa value as the type, hands the
            /// parsed date to left through TO, then compares left against right. The right value is
            /// unboxed as DateTime, which holds because the table puts this class only in the
            /// string-row, date-column cell.
            /// </summary>
            public override int Compare(Cfm left, Cfm right)
            {
                DateTime time = this.ParseDate(left, right.aa());
                DateTime time2 = (DateTime)right.aV();
                left.TO(time);
                int num = time.CompareTo(time2);
                return num;
            }
        }

        #endregion

        #region Nested type: DateStringOp

        /// <summary>
        /// DateTime on the left, string on the right. Conversion leaves the date as it is, and
        /// comparison parses the string side instead; Add and Subtract still come from DefaultOp.
        /// </summary>
        private sealed class DateStringOp : StringDateOp
        {
            public static DateStringOp Instance = new DateStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// Here the string on the right is parsed, using left's aa, and right receives the
            /// parsed date through TO. CompareTo already runs left against right, so no negation is
            /// needed.
            /// </summary>
            public override int Compare(Cfm left, Cfm right)
            {
                DateTime time = (DateTime)left.aV();
                DateTime time2 = this.ParseDate(right, left.aa());
                right.TO(time2);
                int num = time.CompareTo(time2);
                return num;
            }
        }

        #endregion

        #region Nested type: StringStringOp

        /// <summary>
        /// Two strings: Add concatenates, Compare uses CkT.i, and ConvertTo lower-cases. Subtract
        /// is DefaultOp's, so i on two strings yields string.CompareTo's result rather than any
        /// text difference.
        /// </summary>
        private sealed class StringStringOp : DefaultOp
        {
            public static StringStringOp Instance = new StringStringOp();

            public override object Add(Cfm left, Cfm right)
            {
                // "ab" plus "cd" gives "abcd". Neither value can be null here, because q rejects
                // null values before the lookup.
                object obj2 = (string)left.aV() + (string)right.aV();
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = CkT.i((string)left.aV(), (string)right.aV());
                return num;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                string text = Convert.ToString(value.aV());
                // ToLower uses the current culture, so the result can depend on the thread's
                // culture settings. When d is called on a string with the string kind, 6, this
                // runs, so "ABC" comes back as "abc".
                Cfm cfm = new Cff(text.ToLower());
                return cfm;
            }
        }

        #endregion

        #region Nested type: ShortFloatOp

        /// <summary>
        /// Short against float. The short is promoted to float, so Add and Subtract box a float;
        /// ConvertTo widens the short to float, and Compare reduces the float difference to -1, 0
        /// or 1.
        /// </summary>
        private sealed class ShortFloatOp : Operation
        {
            public static ShortFloatOp Instance = new ShortFloatOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((float)((short)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                // A NaN difference is neither zero nor positive, so it maps to -1.
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: IntFloatOp

        /// <summary>
        /// Int against float, computed in float. A float cannot hold every int exactly: int
        /// 16777217 becomes 16777216f, so comparing it with float 16777216 gives 0.
        /// </summary>
        private sealed class IntFloatOp : Operation
        {
            public static IntFloatOp Instance = new IntFloatOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((float)((int)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ShortDoubleOp

        /// <summary>
        /// Short against double. Every short is exact as a double, so Add, Subtract and ConvertTo
        /// lose nothing and their results are boxed doubles.
        /// </summary>
        private sealed class ShortDoubleOp : Operation
        {
            public static ShortDoubleOp Instance = new ShortDoubleOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((double)((short)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: IntDoubleOp

        /// <summary>
        /// Int against double. Every int is exact as a double, so int 3 against 3.0 compares as 0,
        /// and ConvertTo turns int 3 into double 3.0.
        /// </summary>
        private sealed class IntDoubleOp : Operation
        {
            public static IntDoubleOp Instance = new IntDoubleOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((double)((int)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: NoArithmeticOp

        /// <summary>
        /// Base for the cells that pair bool with a number or a string: Add and Subtract throw with
        /// both runtime types in the message, and subclasses supply ConvertTo and Compare.
        /// </summary>
        private abstract class NoArithmeticOp : Operation
        {
            /// <summary>
            /// Builds the message from the left value and both types; both values must be non-null,
            /// which i and q ensure before any lookup.
            /// </summary>
            private void ThrowCastError(Cfm left, Cfm right)
            {
                object leftValue = left.aV();
                object rightValue = right.aV();
                throw new Exception("Cannot cast data type of " + leftValue.GetType().ToString() + " to " + rightValue.GetType().ToString() + " for value '" + leftValue.ToString() + "'");
            }

            public override object Add(Cfm left, Cfm right)
            {
                this.ThrowCastError(left, right);
                object obj2 = null;
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                this.ThrowCastError(left, right);
                object obj2 = null;
                return obj2;
            }
        }

        #endregion

        #region Nested type: ShortBoolOp

        /// <summary>
        /// Short on the left, bool on the right. Only a short equal to 1 converts to true, so short
        /// 2 converts to false. Compare counts the bool as 0 or 1 and returns the raw difference:
        /// short 5 against true gives 4, not 1.
        /// </summary>
        private class ShortBoolOp : NoArithmeticOp
        {
            public static ShortBoolOp Instance = new ShortBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((short)value.aV() == 1);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                short num = (short)left.aV();
                short num2 = ((bool)right.aV()) ? ((short)1) : ((short)0);
                int num3 = num - num2;
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolShortOp

        /// <summary>
        /// Bool on the left, short on the right. The inherited ConvertTo would unbox the bool as a
        /// short and throw InvalidCastException, so the override returns the bool unchanged.
        /// </summary>
        private sealed class BoolShortOp : ShortBoolOp
        {
            public static BoolShortOp Instance = new BoolShortOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                // Swaps the operands so the base sees the short on the left, then negates: true
                // against short 0 gives -(0 - 1) = 1.
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: IntBoolOp

        /// <summary>
        /// Int on the left, bool on the right. Only int 1 converts to true. Compare returns the raw
        /// difference: int 0 against true gives -1 and int 10 against false gives 10.
        /// </summary>
        private class IntBoolOp : NoArithmeticOp
        {
            public static IntBoolOp Instance = new IntBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((int)value.aV() == 1);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)left.aV();
                int num2 = ((bool)right.aV()) ? 1 : 0;
                int num3 = num - num2;
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolIntOp

        /// <summary>
        /// Bool on the left, int on the right; the bool is left unchanged under conversion.
        /// </summary>
        private sealed class BoolIntOp : IntBoolOp
        {
            public static BoolIntOp Instance = new BoolIntOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                // false against int 3 gives -(3 - 0) = -3.
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: LongBoolOp

        /// <summary>
        /// Long on the left, bool on the right. Only long 1 converts to true; Compare narrows the
        /// long difference to int, so long 7 against true gives 6.
        /// </summary>
        private class LongBoolOp : NoArithmeticOp
        {
            public static LongBoolOp Instance = new LongBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((long)value.aV() == 1L);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)left.aV();
                long num2 = ((bool)right.aV()) ? ((long)1) : 0L;
                int num3 = (int)(num - num2);
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolLongOp

        /// <summary>
        /// Bool on the left, long on the right; conversion returns the bool, and comparison swaps
        /// and negates the long-first result.
        /// </summary>
        private sealed class BoolLongOp : LongBoolOp
        {
            public static BoolLongOp Instance = new BoolLongOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: FloatBoolOp

        /// <summary>
        /// Float on the left, bool on the right. Only exactly 1f converts to true. Compare
        /// truncates the difference toward zero, so float 0.5 against false gives 0 and 1.9 against
        /// true also gives 0.
        /// </summary>
        private class FloatBoolOp : NoArithmeticOp
        {
            public static FloatBoolOp Instance = new FloatBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((float)value.aV() == 1f);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)left.aV();
                float num2 = ((bool)right.aV()) ? 1f : 0f;
                int num3 = (int)(num - num2);
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolFloatOp

        /// <summary>
        /// Bool on the left, float on the right; true against float 0.5 gives -(int)(0.5 - 1) = 0.
        /// </summary>
        private sealed class BoolFloatOp : FloatBoolOp
        {
            public static BoolFloatOp Instance = new BoolFloatOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: DoubleBoolOp

        /// <summary>
        /// Double on the left, bool on the right, with the same rules as the float version: only
        /// 1.0 converts to true, and -0.5 against false truncates to 0.
        /// </summary>
        private class DoubleBoolOp : NoArithmeticOp
        {
            public static DoubleBoolOp Instance = new DoubleBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((double)value.aV() == 1.0);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)left.aV();
                double num2 = ((bool)right.aV()) ? 1.0 : 0.0;
                int num3 = (int)(num - num2);
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolDoubleOp

        /// <summary>
        /// Bool on the left, double on the right; conversion returns the bool, and comparison swaps
        /// and negates.
        /// </summary>
        private sealed class BoolDoubleOp : DoubleBoolOp
        {
            public static BoolDoubleOp Instance = new BoolDoubleOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: StringBoolOp

        /// <summary>
        /// String on the left, bool on the right. The string has to match one of "true", "1",
        /// "false" or "0" through CkT.m; anything else throws through the inherited Subtract.
        /// </summary>
        private class StringBoolOp : NoArithmeticOp
        {
            public static StringBoolOp Instance = new StringBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                // The same operand is passed as both arguments, because ParseBool needs a right
                // operand only for the error message it raises.
                Cfm cfm = new Cff(this.ParseBool(value, value));
                return cfm;
            }

            /// <summary>
            /// flag records a match with a true form; flag2 becomes true once either a true or a
            /// false form has matched. Only when neither matched is Subtract called, which always
            /// throws in NoArithmeticOp, so a string such as "yes" never turns silently into false.
            /// </summary>
            private bool ParseBool(Cfm left, Cfm right)
            {
                string str = (string)left.aV();
                bool flag = CkT.m(str, "true") || CkT.m(str, "1");
                bool flag2 = flag;
                if (!flag2)
                {
                    flag2 = CkT.m(str, "false") || CkT.m(str, "0");
                    if (!flag2)
                    {
                        this.Subtract(left, right);
                    }
                }
                return flag;
            }

            /// <summary>
            /// Parses left, hands the parsed bool back to left through TO, then subtracts hash
            /// codes; bool.GetHashCode gives 1 for true and 0 for false, so "true" against false
            /// gives 1 and "0" against true gives -1.
            /// </summary>
            public override int Compare(Cfm left, Cfm right)
            {
                bool flag = this.ParseBool(left, right);
                bool flag2 = (bool)right.aV();
                left.TO(flag);
                int num = flag.GetHashCode() - flag2.GetHashCode();
                return num;
            }
        }

        #endregion

        #region Nested type: BoolStringOp

        /// <summary>
        /// Bool on the left, string on the right. The inherited ConvertTo would cast the bool as a
        /// string and throw, so the override returns the bool unchanged.
        /// </summary>
        private sealed class BoolStringOp : StringBoolOp
        {
            public static BoolStringOp Instance = new BoolStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                // true against "false" gives -(0 - 1) = 1.
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: ShortShortOp

        /// <summary>
        /// Two shorts. C# promotes both to int, so Add and Subtract box an int and cannot wrap:
        /// short 32767 plus 1 gives int 32768, and the sum therefore has the int kind, not short.
        /// </summary>
        private class ShortShortOp : Operation
        {
            public static ShortShortOp Instance = new ShortShortOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - ((short)right.aV());
                return obj2;
            }

            /// <summary>
            /// Calls the virtual Subtract, so ShortStringOp and StringShortOp reuse this Compare
            /// with their own parsing subtraction and still get -1, 0 or 1.
            /// </summary>
            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ShortStringOp

        /// <summary>
        /// Short on the left, string on the right. The string is parsed to a short on each Add or
        /// Subtract, and the sign logic comes from ShortShortOp.Compare; converting the short
        /// leaves it unchanged.
        /// </summary>
        private class ShortStringOp : ShortShortOp
        {
            public static ShortStringOp Instance = new ShortStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// Parses the value's ToString text with short.Parse under the current culture, hands
            /// the result to the operand through TO and returns it. A failure, such as "70000"
            /// overflowing a short or "abc", is rethrown as a plain Exception holding only the
            /// original message, with no inner exception.
            /// </summary>
            protected short ParseShort(Cfm value)
            {
                try
                {
                    short num = short.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - this.ParseShort(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + this.ParseShort(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringShortOp

        /// <summary>
        /// String on the left, short on the right. Each operation reuses the ShortStringOp logic
        /// with the operands swapped.
        /// </summary>
        private sealed class StringShortOp : ShortStringOp
        {
            public static StringShortOp Instance = new StringShortOp();

            public override object Add(Cfm left, Cfm right)
            {
                // Addition is symmetric, so swapping the operands is enough.
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                // Parses the string into a short and wraps it, so "12" becomes short 12.
                Cfm cfm = new Cff(this.ParseShort(value));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // The swapped call computes right minus left, and negating restores left minus
                // right: "10" minus short 3 gives -(3 - 10) = 7.
                object obj2 = -((int)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: IntIntOp

        /// <summary>
        /// Two ints; Add and Subtract stay in int arithmetic. The int-string pair derives from this
        /// class and gets its parsing Subtract into Compare through virtual dispatch.
        /// </summary>
        private class IntIntOp : Operation
        {
            public static IntIntOp Instance = new IntIntOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: IntStringOp

        /// <summary>
        /// Int on the left, string on the right; the string is parsed to an int on each Add or
        /// Subtract.
        /// </summary>
        private class IntStringOp : IntIntOp
        {
            public static IntStringOp Instance = new IntStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// Same pattern as ParseShort with int.Parse: "2147483648" fails as too large and
            /// surfaces as a "Parsing error" exception.
            /// </summary>
            protected int ParseInt(Cfm value)
            {
                try
                {
                    int num = int.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - this.ParseInt(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + this.ParseInt(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringIntOp

        /// <summary>
        /// String on the left, int on the right; each operation reuses IntStringOp with the
        /// operands swapped.
        /// </summary>
        private sealed class StringIntOp : IntStringOp
        {
            public static StringIntOp Instance = new StringIntOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseInt(value));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // "5" minus int 8 gives -(8 - 5) = -3.
                object obj2 = -((int)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: LongLongOp

        /// <summary>
        /// Two longs. Compare unboxes the long difference and reduces it to its sign, so the result
        /// is -1, 0 or 1 even when the difference is beyond the int range.
        /// </summary>
        private class LongLongOp : Operation
        {
            public static LongLongOp Instance = new LongLongOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: LongStringOp

        /// <summary>
        /// Long on the left, string on the right; the string is parsed to a long each time it is
        /// needed.
        /// </summary>
        private class LongStringOp : LongLongOp
        {
            public static LongStringOp Instance = new LongStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// long.Parse under the current culture; the parsed long goes to the operand through
            /// TO, and failures become "Parsing error" exceptions without an inner exception.
            /// </summary>
            protected long ParseLong(Cfm value)
            {
                try
                {
                    long num = long.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - this.ParseLong(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + this.ParseLong(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringLongOp

        /// <summary>
        /// String on the left, long on the right, reusing LongStringOp with the operands swapped.
        /// </summary>
        private sealed class StringLongOp : LongStringOp
        {
            public static StringLongOp Instance = new StringLongOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseLong(value));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // The base result is a boxed long, so it is unboxed as long before negating.
                object obj2 = -((long)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: FloatFloatOp

        /// <summary>
        /// Two floats; Compare maps the float difference to -1, 0 or 1, with a NaN difference
        /// giving -1.
        /// </summary>
        private class FloatFloatOp : Operation
        {
            public static FloatFloatOp Instance = new FloatFloatOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: FloatStringOp

        /// <summary>
        /// Float on the left, string on the right; the string is parsed to a float each time.
        /// </summary>
        private class FloatStringOp : FloatFloatOp
        {
            public static FloatStringOp Instance = new FloatStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// float.Parse takes its decimal separator from the current culture, so the same text
            /// can parse differently under another culture; the parsed value goes to the operand
            /// through TO.
            /// </summary>
            protected float ParseFloat(Cfm value)
            {
                try
                {
                    float num = float.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - this.ParseFloat(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + this.ParseFloat(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringFloatOp

        /// <summary>
        /// String on the left, float on the right, reusing FloatStringOp with the operands swapped.
        /// </summary>
        private sealed class StringFloatOp : FloatStringOp
        {
            public static StringFloatOp Instance = new StringFloatOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseFloat(value));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // The base result is a boxed float, so it is unboxed as float before negating.
                object obj2 = -((float)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DoubleDoubleOp

        /// <summary>
        /// Two doubles; Compare maps the double difference to -1, 0 or 1.
        /// </summary>
        private class DoubleDoubleOp : Operation
        {
            public static DoubleDoubleOp Instance = new DoubleDoubleOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DoubleStringOp

        /// <summary>
        /// Double on the left, string on the right; the string is parsed to a double each time.
        /// </summary>
        private class DoubleStringOp : DoubleDoubleOp
        {
            public static DoubleStringOp Instance = new DoubleStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// double.Parse under the current culture; failures become "Parsing error" exceptions
            /// carrying only the original message.
            /// </summary>
            protected double ParseDouble(Cfm value)
            {
                try
                {
                    double num = double.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - this.ParseDouble(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + this.ParseDouble(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringDoubleOp

        /// <summary>
        /// String on the left, double on the right, reusing DoubleStringOp with the operands
        /// swapped.
        /// </summary>
        private sealed class StringDoubleOp : DoubleStringOp
        {
            public static StringDoubleOp Instance = new StringDoubleOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseDouble(value));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((double)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: LongFloatOp

        /// <summary>
        /// Long against float, computed in float, so a long above 2^24 in magnitude can be rounded;
        /// ConvertTo likewise turns the long into a float.
        /// </summary>
        private sealed class LongFloatOp : Operation
        {
            public static LongFloatOp Instance = new LongFloatOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((float)((long)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: LongDoubleOp

        /// <summary>
        /// Long against double, computed in double; longs above 2^53 in magnitude can be rounded
        /// when converted, and ConvertTo turns the long into a double.
        /// </summary>
        private sealed class LongDoubleOp : Operation
        {
            public static LongDoubleOp Instance = new LongDoubleOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((double)((long)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ShortIntOp

        /// <summary>
        /// Short against int; the short widens to int with no loss, and ConvertTo turns it into an
        /// int so it can join int values.
        /// </summary>
        private sealed class ShortIntOp : Operation
        {
            public static ShortIntOp Instance = new ShortIntOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((int)((short)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ShortLongOp

        /// <summary>
        /// Short against long; short minus long is a long, which Compare unboxes as long.
        /// </summary>
        private sealed class ShortLongOp : Operation
        {
            public static ShortLongOp Instance = new ShortLongOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((short)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((long)((short)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((short)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: IntShortOp

        /// <summary>
        /// Int on the left, short on the right; arithmetic is in int, and ConvertTo returns the int
        /// unchanged rather than narrowing it to a short.
        /// </summary>
        private sealed class IntShortOp : Operation
        {
            public static IntShortOp Instance = new IntShortOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - ((short)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: IntLongOp

        /// <summary>
        /// Int against long; the int widens to long, and ConvertTo turns it into a long.
        /// </summary>
        private sealed class IntLongOp : Operation
        {
            public static IntLongOp Instance = new IntLongOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((int)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((long)((int)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((int)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: LongShortOp

        /// <summary>
        /// Long on the left, short on the right; results are boxed longs, and conversion leaves the
        /// long as it is.
        /// </summary>
        private sealed class LongShortOp : Operation
        {
            public static LongShortOp Instance = new LongShortOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - ((short)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: LongIntOp

        /// <summary>
        /// Long on the left, int on the right; results are boxed longs, and conversion leaves the
        /// long unchanged.
        /// </summary>
        private sealed class LongIntOp : Operation
        {
            public static LongIntOp Instance = new LongIntOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((long)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((long)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: FloatShortOp

        /// <summary>
        /// Float on the left, short on the right; arithmetic is in float, and conversion leaves the
        /// float unchanged.
        /// </summary>
        private sealed class FloatShortOp : Operation
        {
            public static FloatShortOp Instance = new FloatShortOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - ((short)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: FloatIntOp

        /// <summary>
        /// Float on the left, int on the right; the int is converted to float, so large ints can be
        /// rounded, and conversion leaves the float unchanged.
        /// </summary>
        private sealed class FloatIntOp : Operation
        {
            public static FloatIntOp Instance = new FloatIntOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DoubleShortOp

        /// <summary>
        /// Double on the left, short on the right; arithmetic is in double, and conversion leaves
        /// the double unchanged.
        /// </summary>
        private sealed class DoubleShortOp : Operation
        {
            public static DoubleShortOp Instance = new DoubleShortOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - ((short)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DoubleIntOp

        /// <summary>
        /// Double on the left, int on the right; every int is exact as a double, and conversion
        /// leaves the double unchanged.
        /// </summary>
        private sealed class DoubleIntOp : Operation
        {
            public static DoubleIntOp Instance = new DoubleIntOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: FloatLongOp

        /// <summary>
        /// Float on the left, long on the right; the long is converted to float, and conversion
        /// leaves the float unchanged.
        /// </summary>
        private sealed class FloatLongOp : Operation
        {
            public static FloatLongOp Instance = new FloatLongOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DoubleLongOp

        /// <summary>
        /// Double on the left, long on the right; the long is converted to double, and conversion
        /// leaves the double unchanged.
        /// </summary>
        private sealed class DoubleLongOp : Operation
        {
            public static DoubleLongOp Instance = new DoubleLongOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DoubleFloatOp

        /// <summary>
        /// Double on the left, float on the right; the float widens exactly to double, and
        /// conversion leaves the double unchanged.
        /// </summary>
        private sealed class DoubleFloatOp : Operation
        {
            public static DoubleFloatOp Instance = new DoubleFloatOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((double)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((double)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: FloatDoubleOp

        /// <summary>
        /// Float on the left, double on the right; arithmetic is in double.
        /// </summary>
        private sealed class FloatDoubleOp : Operation
        {
            public static FloatDoubleOp Instance = new FloatDoubleOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((float)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                // Widening keeps the float's own rounding: 0.1f becomes 0.10000000149011612, not
                // 0.1.
                Cfm cfm = new Cff((double)((float)value.aV()));
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((float)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: DecimalDecimalOp

        /// <summary>
        /// Two decimals. Decimal arithmetic is always checked, so an Add or Subtract beyond
        /// decimal's range throws OverflowException whatever the compile settings; Compare reduces
        /// the difference to its sign and serves the decimal subclasses through the virtual
        /// Subtract.
        /// </summary>
        private class DecimalDecimalOp : Operation
        {
            public static DecimalDecimalOp Instance = new DecimalDecimalOp();

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((decimal)left.aV()) + ((decimal)right.aV())));
                return obj2;
            }

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - ((decimal)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                decimal num = (decimal)this.Subtract(left, right);
                int num2 = (num > 0M) ? 1 : ((num < 0M) ? -1 : 0);
                return num2;
            }
        }

        #endregion

        #region Nested type: DecimalLongOp

        /// <summary>
        /// Decimal on the left, long on the right; new decimal(long) is exact, since every long
        /// fits in a decimal.
        /// </summary>
        private class DecimalLongOp : DecimalDecimalOp
        {
            public static DecimalLongOp Instance = new DecimalLongOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((long)right.aV());
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((long)right.aV());
                return obj2;
            }
        }

        #endregion

        #region Nested type: LongDecimalOp

        /// <summary>
        /// Long on the left, decimal on the right; ConvertTo turns the long into an exact decimal,
        /// and arithmetic swaps into DecimalLongOp.
        /// </summary>
        private sealed class LongDecimalOp : DecimalLongOp
        {
            public static LongDecimalOp Instance = new LongDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(new decimal((long)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // Swapped subtraction gives decimal minus long, so negating restores long minus
                // decimal: long 5 minus 2M gives -(2 - 5) = 3M.
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalShortOp

        /// <summary>
        /// Decimal on the left, short on the right; the short is widened to int for the exact
        /// decimal constructor.
        /// </summary>
        private class DecimalShortOp : DecimalDecimalOp
        {
            public static DecimalShortOp Instance = new DecimalShortOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((int)((short)right.aV()));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((int)((short)right.aV()));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalIntOp

        /// <summary>
        /// Decimal on the left, int on the right; the int converts to decimal exactly.
        /// </summary>
        private class DecimalIntOp : DecimalDecimalOp
        {
            public static DecimalIntOp Instance = new DecimalIntOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((int)right.aV());
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((int)right.aV());
                return obj2;
            }
        }

        #endregion

        #region Nested type: ShortDecimalOp

        /// <summary>
        /// Short on the left, decimal on the right; ConvertTo yields an exact decimal, and
        /// arithmetic swaps into DecimalShortOp.
        /// </summary>
        private sealed class ShortDecimalOp : DecimalShortOp
        {
            public static ShortDecimalOp Instance = new ShortDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(new decimal((int)((short)value.aV())));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: IntDecimalOp

        /// <summary>
        /// Int on the left, decimal on the right; ConvertTo yields an exact decimal, and arithmetic
        /// swaps into DecimalIntOp.
        /// </summary>
        private sealed class IntDecimalOp : DecimalIntOp
        {
            public static IntDecimalOp Instance = new IntDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(new decimal((int)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalFloatOp

        /// <summary>
        /// Decimal on the left, float on the right. new decimal(float) keeps at most seven
        /// significant digits and throws OverflowException for NaN, infinities or values beyond
        /// decimal's range.
        /// </summary>
        private class DecimalFloatOp : DecimalDecimalOp
        {
            public static DecimalFloatOp Instance = new DecimalFloatOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((float)right.aV());
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((float)right.aV());
                return obj2;
            }
        }

        #endregion

        #region Nested type: FloatDecimalOp

        /// <summary>
        /// Float on the left, decimal on the right. Because of the seven-digit rounding, ConvertTo
        /// turns 0.1f into exactly 0.1M.
        /// </summary>
        private sealed class FloatDecimalOp : DecimalFloatOp
        {
            public static FloatDecimalOp Instance = new FloatDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(new decimal((float)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalDoubleOp

        /// <summary>
        /// Decimal on the left, double on the right. new decimal(double) keeps at most fifteen
        /// significant digits and throws OverflowException for NaN, infinities or out-of-range
        /// values.
        /// </summary>
        private class DecimalDoubleOp : DecimalDecimalOp
        {
            public static DecimalDoubleOp Instance = new DecimalDoubleOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((double)right.aV());
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((double)right.aV());
                return obj2;
            }
        }

        #endregion

        #region Nested type: DoubleDecimalOp

        /// <summary>
        /// Double on the left, decimal on the right; ConvertTo rounds the double to at most fifteen
        /// significant digits, and arithmetic swaps into DecimalDoubleOp.
        /// </summary>
        private sealed class DoubleDecimalOp : DecimalDoubleOp
        {
            public static DoubleDecimalOp Instance = new DoubleDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(new decimal((double)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalStringOp

        /// <summary>
        /// Decimal on the left, string on the right; the string is parsed to a decimal each time it
        /// is needed.
        /// </summary>
        private class DecimalStringOp : DecimalDecimalOp
        {
            public static DecimalStringOp Instance = new DecimalStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// decimal.Parse under the current culture; the parsed value goes to the operand
            /// through TO, and failures become "Parsing error" exceptions.
            /// </summary>
            protected decimal ParseDecimal(Cfm value)
            {
                try
                {
                    decimal num = decimal.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - this.ParseDecimal(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((decimal)left.aV()) + this.ParseDecimal(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringDecimalOp

        /// <summary>
        /// String on the left, decimal on the right, reusing DecimalStringOp with the operands
        /// swapped.
        /// </summary>
        private sealed class StringDecimalOp : DecimalStringOp
        {
            public static StringDecimalOp Instance = new StringDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseDecimal(value));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalBoolOp

        /// <summary>
        /// Decimal on the left, bool on the right. decimal.Compare against 1M ignores trailing
        /// zeros, so 1.00M also converts to true.
        /// </summary>
        private class DecimalBoolOp : NoArithmeticOp
        {
            public static DecimalBoolOp Instance = new DecimalBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                bool isOne = 0 == decimal.Compare((decimal)value.aV(), 1M);
                Cfm cfm = new Cff(isOne);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                decimal num = (decimal)left.aV();
                decimal num2 = ((bool)right.aV()) ? 1M : 0M;
                // The explicit decimal-to-int cast truncates toward zero and always checks its
                // range: 0.7M against false gives 0, and a difference beyond the int range throws
                // OverflowException.
                int num3 = (int)(num - num2);
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolDecimalOp

        /// <summary>
        /// With the bool on the left, this swaps the operands and negates, like the other bool
        /// mirrors. For example, true against 0M gives 1.
        /// </summary>
        private sealed class BoolDecimalOp : DecimalBoolOp
        {
            public static BoolDecimalOp Instance = new BoolDecimalOp();

            /// <summary>
            /// The bool is returned unchanged; the inherited ConvertTo would unbox it as a decimal
            /// and throw InvalidCastException.
            /// </summary>
            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: ByteByteOp

        /// <summary>
        /// Two bytes. Both are promoted to int, so byte 3 minus byte 5 gives int -2 rather than
        /// 254, and 200 plus 100 gives int 300.
        /// </summary>
        private class ByteByteOp : Operation
        {
            public static ByteByteOp Instance = new ByteByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((byte)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((byte)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ByteShortOp

        /// <summary>
        /// Byte on the left, short on the right; the byte widens to short for conversion, and
        /// arithmetic is in int.
        /// </summary>
        private class ByteShortOp : Operation
        {
            public static ByteShortOp Instance = new ByteShortOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((short)((byte)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((short)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((short)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ByteIntOp

        /// <summary>
        /// Byte on the left, int on the right; the byte widens to int with no loss.
        /// </summary>
        private class ByteIntOp : Operation
        {
            public static ByteIntOp Instance = new ByteIntOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((int)((byte)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((int)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((int)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = (int)this.Subtract(left, right);
                int num2 = (num == 0) ? 0 : ((num > 0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ByteLongOp

        /// <summary>
        /// Byte on the left, long on the right; the result is a long, which Compare unboxes as
        /// long.
        /// </summary>
        private class ByteLongOp : Operation
        {
            public static ByteLongOp Instance = new ByteLongOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((long)((byte)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((long)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((long)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                long num = (long)this.Subtract(left, right);
                int num2 = (num == 0L) ? 0 : ((num > 0L) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ByteFloatOp

        /// <summary>
        /// Byte on the left, float on the right; every byte is exact as a float.
        /// </summary>
        private class ByteFloatOp : Operation
        {
            public static ByteFloatOp Instance = new ByteFloatOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((float)((byte)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((float)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((float)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                float num = (float)this.Subtract(left, right);
                int num2 = (num == 0f) ? 0 : ((num > 0f) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ByteDoubleOp

        /// <summary>
        /// Byte on the left, double on the right; every byte is exact as a double.
        /// </summary>
        private class ByteDoubleOp : Operation
        {
            public static ByteDoubleOp Instance = new ByteDoubleOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff((double)((byte)value.aV()));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + ((double)right.aV())));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - ((double)right.aV());
                return obj2;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                double num = (double)this.Subtract(left, right);
                int num2 = (num == 0.0) ? 0 : ((num > 0.0) ? 1 : -1);
                return num2;
            }
        }

        #endregion

        #region Nested type: ShortByteOp

        /// <summary>
        /// Short on the left, byte on the right. The inherited ConvertTo would unbox the short as a
        /// byte and throw, so the override returns the short unchanged; arithmetic swaps into
        /// ByteShortOp.
        /// </summary>
        private sealed class ShortByteOp : ByteShortOp
        {
            public static ShortByteOp Instance = new ShortByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                // short 10 minus byte 3 gives -(3 - 10) = 7.
                object obj2 = -((int)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: IntByteOp

        /// <summary>
        /// Int on the left, byte on the right; conversion returns the int, and arithmetic swaps
        /// into ByteIntOp.
        /// </summary>
        private sealed class IntByteOp : ByteIntOp
        {
            public static IntByteOp Instance = new IntByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((int)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: LongByteOp

        /// <summary>
        /// Long on the left, byte on the right; the swapped result is a boxed long, negated as a
        /// long.
        /// </summary>
        private sealed class LongByteOp : ByteLongOp
        {
            public static LongByteOp Instance = new LongByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((long)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: FloatByteOp

        /// <summary>
        /// Float on the left, byte on the right; the swapped result is a boxed float, negated as a
        /// float.
        /// </summary>
        private sealed class FloatByteOp : ByteFloatOp
        {
            public static FloatByteOp Instance = new FloatByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((float)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DoubleByteOp

        /// <summary>
        /// Double on the left, byte on the right; the swapped result is a boxed double, negated as
        /// a double.
        /// </summary>
        private sealed class DoubleByteOp : ByteDoubleOp
        {
            public static DoubleByteOp Instance = new DoubleByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((double)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: DecimalByteOp

        /// <summary>
        /// Decimal on the left, byte on the right; the byte is widened to int for the exact decimal
        /// constructor.
        /// </summary>
        private class DecimalByteOp : DecimalDecimalOp
        {
            public static DecimalByteOp Instance = new DecimalByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) + new decimal((int)((byte)right.aV()));
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((decimal)left.aV()) - new decimal((int)((byte)right.aV()));
                return obj2;
            }
        }

        #endregion

        #region Nested type: ByteDecimalOp

        /// <summary>
        /// Byte on the left, decimal on the right; ConvertTo yields an exact decimal, and
        /// arithmetic swaps into DecimalByteOp.
        /// </summary>
        private sealed class ByteDecimalOp : DecimalByteOp
        {
            public static ByteDecimalOp Instance = new ByteDecimalOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                decimal converted = new decimal((int)((byte)value.aV()));
                Cfm cfm = new Cff(converted);
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((decimal)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: ByteStringOp

        /// <summary>
        /// Byte on the left, string on the right; the string is parsed to a byte each time, and
        /// arithmetic happens in int.
        /// </summary>
        private class ByteStringOp : ByteByteOp
        {
            public static ByteStringOp Instance = new ByteStringOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            /// <summary>
            /// byte.Parse accepts only 0 to 255, so "-1" or "256" fail and come back as "Parsing
            /// error" exceptions; a parsed byte goes to the operand through TO.
            /// </summary>
            protected byte ParseByte(Cfm value)
            {
                try
                {
                    byte num = byte.Parse(value.aV().ToString());
                    value.TO(num);
                    return num;
                }
                catch (Exception exception)
                {
                    throw new Exception("Parsing error " + exception.Message);
                }
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = ((byte)left.aV()) - this.ParseByte(right);
                return obj2;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = ((((byte)left.aV()) + this.ParseByte(right)));
                return obj2;
            }
        }

        #endregion

        #region Nested type: StringByteOp

        /// <summary>
        /// String on the left, byte on the right, reusing ByteStringOp with the operands swapped;
        /// its results are boxed ints, so they are unboxed as int.
        /// </summary>
        private sealed class StringByteOp : ByteStringOp
        {
            public static StringByteOp Instance = new StringByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(this.ParseByte(value));
                return cfm;
            }

            public override object Add(Cfm left, Cfm right)
            {
                object obj2 = base.Add(right, left);
                return obj2;
            }

            public override object Subtract(Cfm left, Cfm right)
            {
                object obj2 = -((int)base.Subtract(right, left));
                return obj2;
            }
        }

        #endregion

        #region Nested type: ByteBoolOp

        /// <summary>
        /// Byte on the left, bool on the right. Any non-zero byte converts to true, so byte 2 gives
        /// true. Compare returns the raw int difference: byte 0 against true gives -1.
        /// </summary>
        private class ByteBoolOp : NoArithmeticOp
        {
            public static ByteBoolOp Instance = new ByteBoolOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = new Cff(((byte)value.aV()) != 0);
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                byte num = (byte)left.aV();
                byte num2 = ((bool)right.aV()) ? ((byte)1) : ((byte)0);
                int num3 = num - num2;
                return num3;
            }
        }

        #endregion

        #region Nested type: BoolByteOp

        /// <summary>
        /// Bool on the left, byte on the right; conversion returns the bool, and comparison swaps
        /// and negates.
        /// </summary>
        private sealed class BoolByteOp : ByteBoolOp
        {
            public static BoolByteOp Instance = new BoolByteOp();

            public override Cfm ConvertTo(Cfm value, int type)
            {
                Cfm cfm = value;
                return cfm;
            }

            public override int Compare(Cfm left, Cfm right)
            {
                int num = -base.Compare(right, left);
                return num;
            }
        }

        #endregion

        #region Nested type: MO

        /// <summary>
        /// Fixed set of kinds whose index comes from a static counter in declaration order, from P
        /// at 0 to y at 10. Reordering these fields changes every index and takes the operations
        /// table and KindOf out of step.
        /// </summary>
        public sealed class MO : IComparable<MO>
        {
            private int index;
            private static int counter = 0;

            private MO()
            {
                this.index = 0;
                // Each new instance takes the next counter value. The constructor is private, so
                // the eleven fields below are the only instances.
                this.index = counter++;
            }

            public int A()
            {
                int result = this.index;
                return result;
            }

            /// <summary>
            /// Orders kinds by index, so byte (P) comes before decimal (F); other must be non-null.
            /// </summary>
            public int CompareTo(MO other)
            {
                int num = this.index - other.index;
                return num;
            }

            /// <summary>
            /// Byte kind, index 0; each following field is one higher, ending with y at index 10
            /// for null or unrecognised values.
            /// </summary>
            public static MO P = new MO();
            public static MO O = new MO();
            public static MO T = new MO();
            public static MO x = new MO();
            public static MO C = new MO();
            public static MO r = new MO();
            public static MO bdm = new MO();
            public static MO d = new MO();
            public static MO B = new MO();
            public static MO F = new MO();
            public static MO y = new MO();
        }

        #endregion

        #region Nested type: Defaults

        /// <summary>
        /// Shared instances handed out by W. Their static initialisers run no later than first use,
        /// and after that each field keeps the same object.
        /// </summary>
        private sealed class Defaults
        {
            public static Cfm ByteZero = new Cff((byte)0);
            public static Cfm ShortZero = new Cff((short)0);
            public static Cfm IntZero = new Cff(0);
            public static Cfm LongZero = new Cff(0L);
            public static Cfm FloatZero = new Cff(0f);
            public static Cfm DoubleZero = new Cff(0.0);
            public static Cfm EmptyString = new Cff("");
            public static Cfm True = new Cff(true);
            public static Cfm Now = new Cff(DateTime.Now);
            public static Cfm DecimalZero = new Cff(new decimal(0));
            public static Cfm Null = new Cff(null);
        }

        #endregion
    }
}
