/*
 * Compares, adds, subtracts and converts loosely typed values whose content is a byte, short, int,
 * long, float, double, string, bool, DateTime or decimal; null content and any other runtime type
 * both get the Null kind, though IsNull stays false for the latter. Each value caches a ValueKind
 * when its content is set. The ordinal of that kind picks a row (left operand) and a column (right
 * operand) in a static 11 by 11 table of stateless TypeOperation singletons, built once by the
 * static constructor. CompareTo2, Add, Subtract and ConvertTo screen out nulls first, then hand
 * both values to the cell's handler, which unboxes the contents with exact casts, so the table
 * layout and the ValueKind declaration order must stay in step. Handlers named Reversed serve the
 * mirrored cell by swapping the operands and negating, and Parsing handlers turn a string operand
 * into the other side's type and pass the parsed value back through UpdateValue.
 */
using System;

namespace TwitterConnector
{
	/// <summary>
	/// Holds an object content and its ValueKind, and both are written together only in SetValue.
	/// That keeps the table lookup in step with what GetValue returns here; a subclass that
	/// overrides GetValue has to keep the two consistent itself.
	/// </summary>
	abstract class DynamicValue : IValue
	{
	    /// <summary>
	    /// Handler for one (left kind, right kind) cell. Add and Subtract box a result whose type
	    /// follows C# numeric promotion of the two unboxed operands. Compare returns a negative,
	    /// zero or positive int with the left operand first. Convert turns a value of the row kind
	    /// into the column kind where the handler supports it, and otherwise returns the input.
	    /// </summary>
	    private abstract class TypeOperation
	    {
	        public abstract object Add(IValue left, IValue right);

	        public abstract object Subtract(IValue left, IValue right);

	        public abstract int Compare(IValue left, IValue right);

	        public abstract IValue Convert(IValue value);
	    }

	    /// <summary>
	    /// Fallback for cells that pair unrelated kinds, involve the Null kind, or join two bools
	    /// or two DateTimes. It is also the base of the DateTime and string handlers, which inherit
	    /// its Subtract.
	    /// </summary>
	    private class ObjectOperation : TypeOperation
	    {
	        /// <summary>
	        /// This single stateless instance fills many table cells at once, so any field added
	        /// here would be shared by all of them.
	        /// </summary>
	        public static readonly ObjectOperation Instance = new ObjectOperation();

	        /// <summary>
	        /// Returns null, so DynamicValue.Add on a cell served here, or by the DateTime handlers
	        /// that inherit this method, yields a holder of null.
	        /// </summary>
	        public override object Add(IValue left, IValue right)
	        {
	            object result = null;
	            return result;
	        }

	        /// <summary>
	        /// Yields an ordering rather than an arithmetic difference: a CompareTo result when
	        /// both contents implement IComparable, otherwise the difference of their hash codes.
	        /// </summary>
	        public override object Subtract(IValue left, IValue right)
	        {
	            object leftValue = left.GetValue();
	            object rightValue = right.GetValue();
	            // The left runtime type must be the same as the right one or a base of it. For
	            // example, a DateTime on the left and an int on the right fails here and throws,
	            // and CompareTo2 then wraps that exception in its own message.
	            if (!(leftValue.GetType().IsAssignableFrom(rightValue.GetType())))
			{
			    throw new Exception("Impossible to cast type of " + leftValue.GetType().ToString() + " to " + rightValue.GetType().ToString() + " for value '" + leftValue.ToString() + "'");
			}
	            // Example: two DateTime values go through DateTime.CompareTo and give a negative
	            // number when the left is earlier; two strings reach here through
	            // StringOperation's inherited Subtract and use String.CompareTo.
	            return (int)(leftValue is IComparable && rightValue is IComparable ? ((System.IComparable)leftValue).CompareTo(rightValue) : leftValue.GetHashCode() - rightValue.GetHashCode());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            // The unboxing cast works because Subtract boxes an int, so any subclass that
	            // overrides Subtract but not Compare must keep that result type.
	            return (int)Subtract(left, right);
	        }

	        /// <summary>
	        /// These cells do no conversion: ConvertTo returns the input itself, so the result
	        /// keeps its original kind.
	        /// </summary>
	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }
	    }

	    /// <summary>
	    /// Serves a string on the left against a DateTime on the right. The string is parsed into a
	    /// DateTime before the two are compared; Add and Subtract come unchanged from
	    /// ObjectOperation.
	    /// </summary>
	    private class DateTimeOperation : ObjectOperation
	    {
	        public static readonly DateTimeOperation Instance13 = new DateTimeOperation();

	        /// <summary>
	        /// The content is turned into text with Convert.ToString and passed to p on the object
	        /// returned by CultureContext.E(true). The result is cast to ExcelDate, so any other
	        /// result type throws InvalidCastException, and GH() on it supplies the DateTime.
	        /// </summary>
	        private DateTime ParseDate(object value)
	        {
	            string text = System.Convert.ToString(value);
	            return ((ExcelDate)CultureContext.E(true).p(text, 6, 0)).GH();
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            DateTime leftDate = ParseDate(left.GetValue());
	            // Unboxing to DateTime matches this cell's column; any other boxed type on the
	            // right throws InvalidCastException.
	            DateTime rightDate = (System.DateTime)right.GetValue();
	            // The parsed date is handed back to the left value. DynamicValue.UpdateValue is
	            // empty, so the left content stays a string unless an override stores it.
	            left.UpdateValue(leftDate);
	            return leftDate.CompareTo(rightDate);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Used by ConvertTo for a string into the DateTime kind. It returns a new holder
	            // with the parsed date and leaves the input untouched.
	            return new ValueHolder(ParseDate(value.GetValue()));
	        }

	        public DateTimeOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Mirror of DateTimeOperation for a DateTime on the left and a string on the right. Here
	    /// the right string is the one parsed and passed back through UpdateValue.
	    /// </summary>
	    private sealed class DateTimeStringOperation : DateTimeOperation
	    {
	        public static readonly DateTimeStringOperation Instance40 = new DateTimeStringOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            object leftValue = left.GetValue();
	            object rightValue = right.GetValue();
	            string text = System.Convert.ToString(rightValue);
	            // Repeats the ParseDate route inline, because ParseDate is private to
	            // DateTimeOperation and cannot be called from this subclass.
	            DateTime rightDate = ((ExcelDate)CultureContext.E(true).p(text, 6, 0)).GH();
	            DateTime leftDate = (System.DateTime)leftValue;
	            right.UpdateValue(rightDate);
	            return leftDate.CompareTo(rightDate);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converting a DateTime to the String kind returns the DateTime unchanged, so no
	            // text is produced.
	            return value;
	        }

	        public DateTimeStringOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Handler for two strings. Its Subtract is inherited from ObjectOperation and returns a
	    /// String.CompareTo result rather than a difference.
	    /// </summary>
	    private sealed class StringOperation : ObjectOperation
	    {
	        public static readonly StringOperation Instance42 = new StringOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            // Concatenation with both contents unboxed as string, which matches the String row
	            // and column; for example "ab" and "cd" give "abcd".
	            return ((string)left.GetValue()) + ((string)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            // Compare does not go through the inherited Subtract, so changing the ordering in
	            // one of them leaves the other as it is.
	            return (int)StringUtil2.g((string)left.GetValue(), (string)right.GetValue());
	        }

	        public override IValue Convert(IValue value)
	        {
	            string text = System.Convert.ToString(value.GetValue());
	            // String to String conversion lowercases with the current culture; for example
	            // "ABC" gives a new holder of "abc", and the input value is left as it was.
	            return new ValueHolder(text.ToLower());
	        }

	        public StringOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short on the left and a float on the right. The short is promoted to float, so Add and
	    /// Subtract box a float and Compare unboxes a float.
	    /// </summary>
	    private sealed class ShortFloatOperation : TypeOperation
	    {
	        public static readonly ShortFloatOperation Instance = new ShortFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            // Reduces the difference to -1, 0 or 1; for example 3 and 2.5f give 0.5f and so 1.
	            // A NaN difference is neither zero nor positive, so it gives -1.
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Float kind widens exactly; for example 7 becomes 7f.
	            return new ValueHolder(((float)((short)value.GetValue())));
	        }

	        public ShortFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int on the left and a float on the right, computed in float. Ints beyond 16777216 in
	    /// magnitude do not all have an exact float, so the converted operand can be rounded before
	    /// subtracting.
	    /// </summary>
	    private sealed class IntFloatOperation : TypeOperation
	    {
	        public static readonly IntFloatOperation Instance = new IntFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            // Same sign reduction as the other float handlers, applied to the float
	            // difference.
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Int to Float kind, for example 42 becomes 42f; large ints round to the nearest
	            // float.
	            return new ValueHolder(((float)((int)value.GetValue())));
	        }

	        public IntFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short with a double. The short widens exactly, so Subtract boxes a double and Compare
	    /// unboxes it as double.
	    /// </summary>
	    private sealed class ShortDoubleOperation : TypeOperation
	    {
	        public static readonly ShortDoubleOperation Instance = new ShortDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Double kind; for example -3 becomes -3.0.
	            return new ValueHolder(((double)((short)value.GetValue())));
	        }

	        public ShortDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int with a double. Every int has an exact double, so the widening before subtraction
	    /// changes no value.
	    /// </summary>
	    private sealed class IntDoubleOperation : TypeOperation
	    {
	        public static readonly IntDoubleOperation Instance = new IntDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Example: ConvertTo on an int 5 with target ordinal 5 (Double) lands here and
	            // returns a new holder of 5.0.
	            return new ValueHolder(((double)((int)value.GetValue())));
	        }

	        public IntDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Base for handlers that pair a number or a string with a bool. Arithmetic between those
	    /// kinds is refused here, while each subclass supplies its own Compare and Convert.
	    /// </summary>
	    private abstract class InvalidOperation : TypeOperation
	    {
	        /// <summary>
	        /// Builds the message from both runtime types and the left content, then throws; it
	        /// never returns normally.
	        /// </summary>
	        private void ThrowCastError(IValue left, IValue right)
	        {
	            object leftValue = left.GetValue();
	            object rightValue = right.GetValue();
	            throw new Exception("Cannot cast data type of " + leftValue.GetType().ToString() + " to " + rightValue.GetType().ToString() + " for value '" + leftValue.ToString() + "'");
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // ThrowCastError throws unconditionally, so the null return is never reached, and
	            // DynamicValue.Add passes the exception on to its caller for these pairs.
	            this.ThrowCastError(left, right);
	            object result = null;
	            return result;
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Same refusal for subtraction. BoolOperation also calls this method to raise its
	            // error for text it does not recognise.
	            this.ThrowCastError(left, right);
	            object result = null;
	            return result;
	        }
	    }

	    /// <summary>
	    /// Compares a short on the left with a bool on the right by mapping true to 1 and false to
	    /// 0.
	    /// </summary>
	    private class ShortBoolOperation : InvalidOperation
	    {
	        public static readonly ShortBoolOperation Instance = new ShortBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            short leftNumber = (short)left.GetValue();
	            short rightNumber = ((bool)right.GetValue()) ? ((short)(1)) : ((short)(0));
	            // Returns the raw difference, not just its sign; for example 5 against true gives
	            // 4, and 0 against true gives -1.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Only the value 1 converts to true; 0, 2 and -1 all convert to false.
	            return new ValueHolder((short)value.GetValue() == 1);
	        }

	        public ShortBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares an int on the left with a bool on the right, mapped to 1 or 0.
	    /// </summary>
	    private class IntBoolOperation : InvalidOperation
	    {
	        public static readonly IntBoolOperation Instance = new IntBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            int leftNumber = (int)left.GetValue();
	            int rightNumber = ((bool)right.GetValue()) ? ((int)(1)) : ((int)(0));
	            // The result is the int difference itself; for example 10 against false gives 10,
	            // and 1 against true gives 0.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converts an int to bool by testing for exactly 1; for example 1 gives true and 3
	            // gives false.
	            return new ValueHolder((int)value.GetValue() == 1);
	        }

	        public IntBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Serves a bool on the left against a short on the right. It runs the ShortBool comparison
	    /// with the operands swapped and negates it; for example true against 5 gives -(5 - 1) =
	    /// -4.
	    /// </summary>
	    private sealed class ReversedShortBoolOperation : ShortBoolOperation
	    {
	        public static readonly ReversedShortBoolOperation Instance41 = new ReversedShortBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converting a bool to the Short kind returns the bool unchanged.
	            return value;
	        }

	        public ReversedShortBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, int on the right, handled through IntBoolOperation with the operands
	    /// swapped.
	    /// </summary>
	    private sealed class ReversedIntBoolOperation : IntBoolOperation
	    {
	        public static readonly ReversedIntBoolOperation Instance43 = new ReversedIntBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            // Example: false against int 3 gives -(3 - 0) = -3.
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converting a bool to the Int kind returns the input as is.
	            return value;
	        }

	        public ReversedIntBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares a long on the left with a bool on the right, mapped to 1 or 0.
	    /// </summary>
	    private class LongBoolOperation : InvalidOperation
	    {
	        public static readonly LongBoolOperation Instance = new LongBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            long leftNumber = (long)left.GetValue();
	            long rightNumber = ((bool)right.GetValue()) ? ((long)(1)) : ((long)(0));
	            // The long difference is cast to int, which keeps only the low 32 bits in the
	            // default unchecked context; for example 4294967297 against false gives 1.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Only 1L converts to true.
	            return new ValueHolder((long)value.GetValue() == 1);
	        }

	        public LongBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, long on the right; the long is read from the right operand once the
	    /// swap into LongBoolOperation order is made.
	    /// </summary>
	    private sealed class ReversedLongBoolOperation : LongBoolOperation
	    {
	        public static readonly ReversedLongBoolOperation Instance22 = new ReversedLongBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            // Negating the swapped comparison restores left-first order; for example true
	            // against 9L gives -(9 - 1) = -8.
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converting a bool to the Long kind returns the bool unchanged.
	            return value;
	        }

	        public ReversedLongBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares a float on the left with a bool on the right, mapped to 1f or 0f.
	    /// </summary>
	    private class FloatBoolOperation : InvalidOperation
	    {
	        public static readonly FloatBoolOperation Instance = new FloatBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            float leftNumber = (float)left.GetValue();
	            float rightNumber = ((bool)right.GetValue()) ? 1f : 0f;
	            // The float difference is truncated toward zero by the int cast; for example 3.5f
	            // against true gives 2.5f, which is returned as 2.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Exact comparison with 1f; for example 1.0000001f converts to false.
	            return new ValueHolder((float)value.GetValue() == 1f);
	        }

	        public FloatBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, float on the right, through FloatBoolOperation with the operands
	    /// swapped.
	    /// </summary>
	    private sealed class ReversedFloatBoolOperation : FloatBoolOperation
	    {
	        public static readonly ReversedFloatBoolOperation Instance27 = new ReversedFloatBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            // Example: false against 4f gives -(4 - 0) = -4.
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedFloatBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares a double on the left with a bool on the right, mapped to 1 or 0.
	    /// </summary>
	    private class DoubleBoolOperation : InvalidOperation
	    {
	        public static readonly DoubleBoolOperation Instance = new DoubleBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            double leftNumber = (double)left.GetValue();
	            double rightNumber = ((bool)right.GetValue()) ? ((double)(1)) : ((double)(0));
	            // As with floats, the double difference is truncated when cast to int; for example
	            // -2.5 against false gives -2.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Only a double exactly equal to 1 converts to true.
	            return new ValueHolder((double)value.GetValue() == 1);
	        }

	        public DoubleBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, double on the right, through DoubleBoolOperation with the operands
	    /// swapped and the result negated.
	    /// </summary>
	    private sealed class ReversedDoubleBoolOperation : DoubleBoolOperation
	    {
	        public static readonly ReversedDoubleBoolOperation Instance25 = new ReversedDoubleBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedDoubleBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Serves a string on the left against a bool on the right. The string is read as a flag
	    /// and then compared with the bool.
	    /// </summary>
	    private class BoolOperation : InvalidOperation
	    {
	        public static readonly BoolOperation Instance = new BoolOperation();

	        /// <summary>
	        /// Texts tested by StringUtil2.b against "true" or "1" count as true, and those tested
	        /// against "false" or "0" count as false. The right operand is used only for the error
	        /// message.
	        /// </summary>
	        private bool ParseBool(IValue left, IValue right)
	        {
	            // Unboxes as string, so this is reached only for String-kind content.
	            string text = (string)left.GetValue();
	            bool isTrue = StringUtil2.b(text, "true") || StringUtil2.b(text, "1");
	            if (!isTrue && !(StringUtil2.b(text, "false") || StringUtil2.b(text, "0")))
	            {
	                // For text matching none of the four forms, base.Subtract is
	                // InvalidOperation.Subtract, which throws the cast error naming both types.
	                // This is how unrecognised text is rejected.
	                base.Subtract(left, right);
	            }
	            return isTrue;
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            bool leftFlag = ParseBool(left, right);
	            bool rightFlag = (bool)right.GetValue();
	            // The parsed flag is passed back to the left value, and DynamicValue.UpdateValue
	            // ignores it.
	            left.UpdateValue(leftFlag);
	            // bool.GetHashCode is 1 for true and 0 for false, so the result is -1, 0 or 1; for
	            // example "1" against false gives 1.
	            return leftFlag.GetHashCode() - rightFlag.GetHashCode();
	        }

	        public override IValue Convert(IValue value)
	        {
	            // The value is passed as both operands because ParseBool needs a right operand
	            // only for its error message. For example "1" converts to true, and text matching
	            // none of the four forms throws.
	            return new ValueHolder((bool)ParseBool(value, value));
	        }

	        public BoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, string on the right. The call is swapped into BoolOperation order so
	    /// the string is the one parsed, and the result is negated.
	    /// </summary>
	    private sealed class ReversedBoolOperation : BoolOperation
	    {
	        public static readonly ReversedBoolOperation Instance20 = new ReversedBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Converting a bool to the String kind returns the bool unchanged.
	            return value;
	        }

	        public ReversedBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two shorts. C# promotes both to int, so Add and Subtract box an int, which is why
	    /// Compare unboxes as int; for example 30000 plus 30000 gives the int 60000 rather than
	    /// wrapping as a short.
	    /// </summary>
	    private class ShortOperation : TypeOperation
	    {
	        public static readonly ShortOperation Instance = new ShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short on the left and a string on the right. The string is parsed to a short just
	    /// before the arithmetic, and the Compare inherited from ShortOperation reaches that parse
	    /// through the virtual Subtract.
	    /// </summary>
	    private class ParsingShortOperation : ShortOperation
	    {
	        public static readonly ParsingShortOperation Instance15 = new ParsingShortOperation();

	        /// <summary>
	        /// Parses the content's ToString with Int16.Parse under the current culture and passes
	        /// the short back through UpdateValue. Any failure, such as "40000" being out of range
	        /// or "abc" not being a number, is rethrown as a plain Exception whose message starts
	        /// "Parsing error ".
	        /// </summary>
	        protected short ParseShort(IValue value)
	        {
	            try
			{
			    short parsed = System.Int16.Parse(value.GetValue().ToString());
			    // UpdateValue runs only after a successful parse, so a failed parse never reports
			    // a value back.
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // Example: short 5 and string "7" give the int 12.
	            return ((short)left.GetValue()) + this.ParseShort(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - this.ParseShort(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two ints. Compare works from the boxed int difference and reduces it to -1, 0 or 1.
	    /// </summary>
	    private class IntOperation : TypeOperation
	    {
	        public static readonly IntOperation Instance = new IntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            // For example 4 against 9 gives -5, and so -1.
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public IntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int on the left and a string on the right, parsed with Int32.Parse before the
	    /// arithmetic.
	    /// </summary>
	    private class ParsingIntOperation : IntOperation
	    {
	        public static readonly ParsingIntOperation Instance21 = new ParsingIntOperation();

	        /// <summary>
	        /// Same scheme as ParseShort with Int32.Parse. The default integer style accepts
	        /// surrounding white space and a leading sign, while "1.5" fails and surfaces as a
	        /// "Parsing error" exception.
	        /// </summary>
	        protected int ParseInt(IValue value)
	        {
	            try
			{
			    int parsed = System.Int32.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // Example: int 10 and string " 3 " give 13, and the int 3 is passed back to the
	            // right value.
	            return ((int)left.GetValue()) + this.ParseInt(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - this.ParseInt(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a short on the right. Add and Subtract call the ParsingShort
	    /// versions with the operands swapped, so the left string is the one parsed.
	    /// </summary>
	    private sealed class ReversedParsingShortOperation : ParsingShortOperation
	    {
	        public static readonly ReversedParsingShortOperation Instance24 = new ReversedParsingShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Negating right minus parsed-left restores left minus right; for example "10"
	            // against short 3 gives -(3 - 10) = 7, and the inherited Compare turns that into
	            // 1.
	            return -(int)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Short conversion parses here and returns a new holder; for example
	            // "12" gives (short)12.
	            return new ValueHolder(this.ParseShort(value));
	        }

	        public ReversedParsingShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and an int on the right, served by ParsingIntOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingIntOperation : ParsingIntOperation
	    {
	        public static readonly ReversedParsingIntOperation Instance26 = new ReversedParsingIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (int)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "2" against int 9 gives -(9 - 2) = -7.
	            return (int)-(int)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Int conversion, for example "42" gives 42. A non-numeric string
	            // throws, and ConvertTo wraps that in its own message.
	            return new ValueHolder(this.ParseInt(value));
	        }

	        public ReversedParsingIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two longs. The long difference is reduced to its sign before the int result is formed,
	    /// so a large gap such as long.MaxValue against 0 still gives 1.
	    /// </summary>
	    private class LongOperation : TypeOperation
	    {
	        public static readonly LongOperation Instance = new LongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public LongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long on the left and a string on the right, parsed with Int64.Parse.
	    /// </summary>
	    private class ParsingLongOperation : LongOperation
	    {
	        public static readonly ParsingLongOperation Instance14 = new ParsingLongOperation();

	        /// <summary>
	        /// Int64.Parse of the content's text. For example "9223372036854775808", one past
	        /// long.MaxValue, fails and surfaces as a "Parsing error" exception.
	        /// </summary>
	        protected long ParseLong(IValue value)
	        {
	            try
			{
			    long parsed = System.Int64.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // Example: 100L and "-40" give 60L.
	            return ((long)left.GetValue()) + this.ParseLong(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - this.ParseLong(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a long on the right, through ParsingLongOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingLongOperation : ParsingLongOperation
	    {
	        public static readonly ReversedParsingLongOperation Instance23 = new ReversedParsingLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (long)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "5" against 8L gives -(8 - 5) = -3L, so the inherited Compare returns
	            // -1.
	            return (long)-(long)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Long conversion by parsing, for example "123" gives 123L.
	            return new ValueHolder(this.ParseLong(value));
	        }

	        public ReversedParsingLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two floats. Equal values give a zero difference and so 0; otherwise the sign of the
	    /// difference decides.
	    /// </summary>
	    private class FloatOperation : TypeOperation
	    {
	        public static readonly FloatOperation Instance = new FloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public FloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float on the left and a string on the right, parsed with Single.Parse.
	    /// </summary>
	    private class ParsingFloatOperation : FloatOperation
	    {
	        public static readonly ParsingFloatOperation Instance16 = new ParsingFloatOperation();

	        /// <summary>
	        /// Single.Parse under the current culture, so the decimal separator follows that
	        /// culture; for example "1.5" gives 1.5f where the period is the separator. Failures
	        /// become "Parsing error" exceptions.
	        /// </summary>
	        protected float ParseFloat(IValue value)
	        {
	            try
			{
			    float parsed = System.Single.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // Example: 2.5f and "0.5" give 3f.
	            return ((float)left.GetValue()) + this.ParseFloat(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - this.ParseFloat(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a float on the right, through ParsingFloatOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingFloatOperation : ParsingFloatOperation
	    {
	        public static readonly ReversedParsingFloatOperation Instance17 = new ReversedParsingFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (float)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "1.5" against 4f gives -(4 - 1.5) = -2.5f.
	            return (float)-(float)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Float conversion by parsing, returned in a new holder.
	            return new ValueHolder(this.ParseFloat(value));
	        }

	        public ReversedParsingFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two doubles, compared through the sign of their difference.
	    /// </summary>
	    private class DoubleOperation : TypeOperation
	    {
	        public static readonly DoubleOperation Instance = new DoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double on the left and a string on the right, parsed with Double.Parse.
	    /// </summary>
	    private class ParsingDoubleOperation : DoubleOperation
	    {
	        public static readonly ParsingDoubleOperation Instance18 = new ParsingDoubleOperation();

	        /// <summary>
	        /// Double.Parse under the current culture with the same "Parsing error" wrapping as the
	        /// other parsers; the parsed double is passed back through UpdateValue.
	        /// </summary>
	        protected double ParseDouble(IValue value)
	        {
	            try
			{
			    double parsed = System.Double.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + this.ParseDouble(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - this.ParseDouble(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a double on the right, through ParsingDoubleOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingDoubleOperation : ParsingDoubleOperation
	    {
	        public static readonly ReversedParsingDoubleOperation Instance19 = new ReversedParsingDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (double)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "10" against 2.5 gives -(2.5 - 10) = 7.5.
	            return (double)-(double)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Double conversion by parsing; for example "0.25" gives 0.25.
	            return new ValueHolder(this.ParseDouble(value));
	        }

	        public ReversedParsingDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long on the left and a float on the right. The long is converted to float before the
	    /// arithmetic, so the boxed results are floats.
	    /// </summary>
	    private sealed class LongFloatOperation : TypeOperation
	    {
	        public static readonly LongFloatOperation Instance = new LongFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Long to Float kind; large longs are rounded to the nearest float.
	            return new ValueHolder(((float)((long)value.GetValue())));
	        }

	        public LongFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long on the left and a double on the right, computed in double.
	    /// </summary>
	    private sealed class LongDoubleOperation : TypeOperation
	    {
	        public static readonly LongDoubleOperation Instance = new LongDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Long to Double kind; longs beyond 2^53 in magnitude may be rounded to the
	            // nearest double.
	            return new ValueHolder(((double)((long)value.GetValue())));
	        }

	        public LongDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short widened to int for arithmetic with an int.
	    /// </summary>
	    private sealed class ShortIntOperation : TypeOperation
	    {
	        public static readonly ShortIntOperation Instance = new ShortIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Int kind widens exactly; for example (short)-2 becomes -2.
	            return new ValueHolder(((int)((short)value.GetValue())));
	        }

	        public ShortIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short with a long, computed in long. Compare unboxes the long difference and reduces
	    /// it to a sign before casting.
	    /// </summary>
	    private sealed class ShortLongOperation : TypeOperation
	    {
	        public static readonly ShortLongOperation Instance = new ShortLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((short)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Long kind widens exactly.
	            return new ValueHolder((long)((short)value.GetValue()));
	        }

	        public ShortLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int with a short, computed in int.
	    /// </summary>
	    private sealed class IntShortOperation : TypeOperation
	    {
	        public static readonly IntShortOperation Instance = new IntShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Narrowing is not attempted, so ConvertTo from Int to Short returns the int
	            // itself.
	            return value;
	        }

	        public IntShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int with a long, computed in long.
	    /// </summary>
	    private sealed class IntLongOperation : TypeOperation
	    {
	        public static readonly IntLongOperation Instance = new IntLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((int)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Int to Long kind widens exactly; for example -7 becomes -7L.
	            return new ValueHolder((long)((int)value.GetValue()));
	        }

	        public IntLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long with a short, computed in long.
	    /// </summary>
	    private sealed class LongShortOperation : TypeOperation
	    {
	        public static readonly LongShortOperation Instance = new LongShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Narrowing to Short is not attempted; the long is returned as is.
	            return value;
	        }

	        public LongShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long with an int, computed in long; for example 5000000000L against 1 gives a positive
	    /// difference and so 1.
	    /// </summary>
	    private sealed class LongIntOperation : TypeOperation
	    {
	        public static readonly LongIntOperation Instance = new LongIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((long)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Narrowing to Int is not attempted; the long is returned unchanged.
	            return value;
	        }

	        public LongIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float with a short, computed in float.
	    /// </summary>
	    private sealed class FloatShortOperation : TypeOperation
	    {
	        public static readonly FloatShortOperation Instance = new FloatShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Float to Short is not converted; the float is returned.
	            return value;
	        }

	        public FloatShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float with an int; the int is converted to float before subtracting.
	    /// </summary>
	    private sealed class FloatIntOperation : TypeOperation
	    {
	        public static readonly FloatIntOperation Instance = new FloatIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Float to Int is not converted; the input is returned.
	            return value;
	        }

	        public FloatIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double with a short, computed in double.
	    /// </summary>
	    private sealed class DoubleShortOperation : TypeOperation
	    {
	        public static readonly DoubleShortOperation Instance = new DoubleShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Double to Short is not converted; the double keeps its kind.
	            return value;
	        }

	        public DoubleShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double with an int, computed in double; for example 2.5 against 3 gives -0.5, and so
	    /// -1.
	    /// </summary>
	    private sealed class DoubleIntOperation : TypeOperation
	    {
	        public static readonly DoubleIntOperation Instance = new DoubleIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Double to Int is not converted; the input is returned.
	            return value;
	        }

	        public DoubleIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float with a long; the long is converted to float, so the difference is a float.
	    /// </summary>
	    private sealed class FloatLongOperation : TypeOperation
	    {
	        public static readonly FloatLongOperation Instance = new FloatLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Float to Long is not converted; the float is returned.
	            return value;
	        }

	        public FloatLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double with a long, computed in double.
	    /// </summary>
	    private sealed class DoubleLongOperation : TypeOperation
	    {
	        public static readonly DoubleLongOperation Instance = new DoubleLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Double to Long is not converted; the input is returned.
	            return value;
	        }

	        public DoubleLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double with a float. The float widens to double, so results are doubles.
	    /// </summary>
	    private sealed class DoubleFloatOperation : TypeOperation
	    {
	        public static readonly DoubleFloatOperation Instance = new DoubleFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((double)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Double to Float is not converted; the double keeps its kind.
	            return value;
	        }

	        public DoubleFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float with a double, computed in double after widening the float.
	    /// </summary>
	    private sealed class FloatDoubleOperation : TypeOperation
	    {
	        public static readonly FloatDoubleOperation Instance = new FloatDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((float)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Float to Double kind produces the exact double form of the float; for example
	            // 0.1f becomes 0.100000001490116..., not 0.1.
	            return new ValueHolder(((double)((float)value.GetValue())));
	        }

	        public FloatDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two decimals. This class is also the base of the handlers that pair a decimal with a
	    /// number or a string; they inherit this Compare and so compare through their own Subtract.
	    /// </summary>
	    private class DecimalOperation : TypeOperation
	    {
	        public static readonly DecimalOperation Instance = new DecimalOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + ((decimal)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Decimal subtraction throws OverflowException instead of wrapping when the result
	            // is out of range, for example decimal.MaxValue minus -1; CompareTo2 wraps that
	            // exception.
	            return ((decimal)left.GetValue()) - ((decimal)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            decimal difference = (decimal)Subtract(left, right);
	            // The decimal difference is reduced to 1, -1 or 0 by explicit comparisons with
	            // zero.
	            return (int)(difference > new decimal(0) ? 1 : difference < new decimal(0) ? -1 : 0);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a long on the right. new decimal(long) is exact, so no
	    /// rounding enters the arithmetic.
	    /// </summary>
	    private class DecimalLongOperation : DecimalOperation
	    {
	        public static readonly DecimalLongOperation Instance28 = new DecimalLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((long)right.GetValue());
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long on the left and a decimal on the right, served by swapping into DecimalLong order
	    /// and negating; for example long 5 against 2.5m gives -(2.5 - 5) = 2.5m.
	    /// </summary>
	    private sealed class ReversedDecimalLongOperation : DecimalLongOperation
	    {
	        public static readonly ReversedDecimalLongOperation Instance29 = new ReversedDecimalLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Long to Decimal kind, exact.
	            return new ValueHolder(new decimal((long)value.GetValue()));
	        }

	        public ReversedDecimalLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a short on the right. The short is widened to int first,
	    /// because decimal has no constructor taking a short.
	    /// </summary>
	    private class DecimalShortOperation : DecimalOperation
	    {
	        public static readonly DecimalShortOperation Instance37 = new DecimalShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((int)((short)right.GetValue()));
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((int)((short)right.GetValue()));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and an int on the right, converted exactly with new decimal(int).
	    /// </summary>
	    private class DecimalIntOperation : DecimalOperation
	    {
	        public static readonly DecimalIntOperation Instance31 = new DecimalIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((int)right.GetValue());
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short on the left and a decimal on the right, through DecimalShortOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedDecimalShortOperation : DecimalShortOperation
	    {
	        public static readonly ReversedDecimalShortOperation Instance38 = new ReversedDecimalShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Decimal kind, exact; for example (short)12 becomes 12m.
	            return new ValueHolder(new decimal((int)((short)value.GetValue())));
	        }

	        public ReversedDecimalShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int on the left and a decimal on the right, through DecimalIntOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedDecimalIntOperation : DecimalIntOperation
	    {
	        public static readonly ReversedDecimalIntOperation Instance32 = new ReversedDecimalIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Int to Decimal kind, exact.
	            return new ValueHolder(new decimal((int)value.GetValue()));
	        }

	        public ReversedDecimalIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a float on the right. new decimal(float) keeps at most 7
	    /// significant digits and throws OverflowException for NaN, infinity or values beyond
	    /// decimal's range.
	    /// </summary>
	    private class DecimalFloatOperation : DecimalOperation
	    {
	        public static readonly DecimalFloatOperation Instance33 = new DecimalFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((float)right.GetValue());
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float on the left and a decimal on the right, through DecimalFloatOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedDecimalFloatOperation : DecimalFloatOperation
	    {
	        public static readonly ReversedDecimalFloatOperation Instance34 = new ReversedDecimalFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Float to Decimal kind, subject to the same digit limit and overflow rules as the
	            // arithmetic.
	            return new ValueHolder(new decimal((float)value.GetValue()));
	        }

	        public ReversedDecimalFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a double on the right. new decimal(double) keeps at most 15
	    /// significant digits and throws OverflowException for NaN or values out of decimal range.
	    /// </summary>
	    private class DecimalDoubleOperation : DecimalOperation
	    {
	        public static readonly DecimalDoubleOperation Instance35 = new DecimalDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((double)right.GetValue());
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public DecimalDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double on the left and a decimal on the right, through DecimalDoubleOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedDecimalDoubleOperation : DecimalDoubleOperation
	    {
	        public static readonly ReversedDecimalDoubleOperation Instance36 = new ReversedDecimalDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Double to Decimal kind, for example 0.5 becomes 0.5m.
	            return new ValueHolder(new decimal((double)value.GetValue()));
	        }

	        public ReversedDecimalDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a string on the right, parsed with Decimal.Parse.
	    /// </summary>
	    private class ParsingDecimalOperation : DecimalOperation
	    {
	        public static readonly ParsingDecimalOperation Instance30 = new ParsingDecimalOperation();

	        /// <summary>
	        /// Decimal.Parse under the current culture. For example "1e3" fails because the default
	        /// number style allows no exponent, and the failure becomes a "Parsing error"
	        /// exception.
	        /// </summary>
	        protected decimal ParseDecimal(IValue value)
	        {
	            try
			{
			    decimal parsed = System.Decimal.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + this.ParseDecimal(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - this.ParseDecimal(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingDecimalOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a decimal on the right, through ParsingDecimalOperation with
	    /// the operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingDecimalOperation : ParsingDecimalOperation
	    {
	        public static readonly ReversedParsingDecimalOperation Instance39 = new ReversedParsingDecimalOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "2.5" against 1m gives -(1 - 2.5) = 1.5m.
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Decimal conversion by parsing, returned in a new holder.
	            return new ValueHolder(this.ParseDecimal(value));
	        }

	        public ReversedParsingDecimalOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares a decimal on the left with a bool on the right, mapped to 1 or 0.
	    /// </summary>
	    private class DecimalBoolOperation : InvalidOperation
	    {
	        public static readonly DecimalBoolOperation Instance = new DecimalBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            decimal leftNumber = (decimal)left.GetValue();
	            decimal rightNumber = ((bool)right.GetValue()) ? new decimal(1) : new decimal(0);
	            // The decimal difference is converted to int by truncation toward zero; for
	            // example 3.7m against true gives 2.7m, returned as 2. A difference outside the
	            // int range throws OverflowException.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // decimal.Compare ignores trailing zeros, so 1.00m converts to true just as 1m
	            // does.
	            bool isOne = (decimal.Compare(((decimal)value.GetValue()), new decimal(1)) == 0);
	            return new ValueHolder(isOne);
	        }

	        public DecimalBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, decimal on the right, through DecimalBoolOperation with the operands
	    /// swapped and the result negated.
	    /// </summary>
	    private sealed class ReversedDecimalBoolOperation : DecimalBoolOperation
	    {
	        public static readonly ReversedDecimalBoolOperation Instance7 = new ReversedDecimalBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedDecimalBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Two bytes, promoted to int. Subtract can be negative, for example 3 minus 10 gives -7,
	    /// so the result is an int rather than a byte.
	    /// </summary>
	    private class ByteOperation : TypeOperation
	    {
	        public static readonly ByteOperation Instance = new ByteOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((byte)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((byte)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ByteOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte with a short, computed in int.
	    /// </summary>
	    private class ByteShortOperation : TypeOperation
	    {
	        public static readonly ByteShortOperation Instance = new ByteShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((short)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((short)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Byte to Short kind widens exactly; for example 200 becomes (short)200.
	            return new ValueHolder((short)((byte)value.GetValue()));
	        }

	        public ByteShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte with an int, computed in int.
	    /// </summary>
	    private class ByteIntOperation : TypeOperation
	    {
	        public static readonly ByteIntOperation Instance = new ByteIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((int)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((int)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            int difference = (int)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Byte to Int kind widens exactly.
	            return new ValueHolder((int)((byte)value.GetValue()));
	        }

	        public ByteIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte with a long, computed in long.
	    /// </summary>
	    private class ByteLongOperation : TypeOperation
	    {
	        public static readonly ByteLongOperation Instance = new ByteLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((long)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((long)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            long difference = (long)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return new ValueHolder((long)((byte)value.GetValue()));
	        }

	        public ByteLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte with a float, computed in float.
	    /// </summary>
	    private class ByteFloatOperation : TypeOperation
	    {
	        public static readonly ByteFloatOperation Instance = new ByteFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((float)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((float)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            float difference = (float)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return new ValueHolder(((float)((byte)value.GetValue())));
	        }

	        public ByteFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte with a double, computed in double.
	    /// </summary>
	    private class ByteDoubleOperation : TypeOperation
	    {
	        public static readonly ByteDoubleOperation Instance = new ByteDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) + ((double)right.GetValue());
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - ((double)right.GetValue());
	        }

	        public override int Compare(IValue left, IValue right)
	        {
	            double difference = (double)Subtract(left, right);
	            return (int)(difference == 0 ? 0 : difference > 0 ? 1 : -1);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return new ValueHolder(((double)((byte)value.GetValue())));
	        }

	        public ByteDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A short on the left and a byte on the right, through ByteShortOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedByteShortOperation : ByteShortOperation
	    {
	        public static readonly ReversedByteShortOperation Instance11 = new ReversedByteShortOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: short 10 against byte 3: base.Subtract(3, 10) is -7, negated to 7, and
	            // the inherited Compare turns that into 1.
	            return -(int)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Short to Byte is not converted; the short is returned.
	            return value;
	        }

	        public ReversedByteShortOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// An int on the left and a byte on the right, through ByteIntOperation with the operands
	    /// swapped.
	    /// </summary>
	    private sealed class ReversedByteIntOperation : ByteIntOperation
	    {
	        public static readonly ReversedByteIntOperation Instance5 = new ReversedByteIntOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (int)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (int)-(int)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Int to Byte is not converted; the int is returned.
	            return value;
	        }

	        public ReversedByteIntOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A long on the left and a byte on the right, through ByteLongOperation with the operands
	    /// swapped.
	    /// </summary>
	    private sealed class ReversedByteLongOperation : ByteLongOperation
	    {
	        public static readonly ReversedByteLongOperation Instance6 = new ReversedByteLongOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (long)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (long)-(long)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedByteLongOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A float on the left and a byte on the right, through ByteFloatOperation with the
	    /// operands swapped; for example 2.5f against 1 gives -(1 - 2.5) = 1.5f.
	    /// </summary>
	    private sealed class ReversedByteFloatOperation : ByteFloatOperation
	    {
	        public static readonly ReversedByteFloatOperation Instance10 = new ReversedByteFloatOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (float)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (float)-(float)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedByteFloatOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A double on the left and a byte on the right, through ByteDoubleOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedByteDoubleOperation : ByteDoubleOperation
	    {
	        public static readonly ReversedByteDoubleOperation Instance12 = new ReversedByteDoubleOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (double)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (double)-(double)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedByteDoubleOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A decimal on the left and a byte on the right. The byte is widened to int for the
	    /// decimal constructor, which is exact.
	    /// </summary>
	    private class ByteDecimalOperation : DecimalOperation
	    {
	        public static readonly ByteDecimalOperation Instance2 = new ByteDecimalOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) + new decimal((int)((byte)right.GetValue()));
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((decimal)left.GetValue()) - new decimal((int)((byte)right.GetValue()));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ByteDecimalOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte on the left and a decimal on the right, through ByteDecimalOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedByteDecimalOperation : ByteDecimalOperation
	    {
	        public static readonly ReversedByteDecimalOperation Instance3 = new ReversedByteDecimalOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return (decimal)base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return (decimal)-(decimal)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Byte to Decimal kind, exact; for example 255 becomes 255m.
	            decimal converted = new decimal((int)((byte)value.GetValue()));
	            return new ValueHolder(converted);
	        }

	        public ReversedByteDecimalOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A byte on the left and a string on the right, parsed with Byte.Parse.
	    /// </summary>
	    private class ParsingByteOperation : ByteOperation
	    {
	        public static readonly ParsingByteOperation Instance8 = new ParsingByteOperation();

	        /// <summary>
	        /// Byte.Parse accepts only 0 to 255, so "-1" or "256" throw and surface as "Parsing
	        /// error" exceptions.
	        /// </summary>
	        protected byte ParseByte(IValue value)
	        {
	            try
			{
			    byte parsed = System.Byte.Parse(value.GetValue().ToString());
			    value.UpdateValue(parsed);
			    return parsed;
			}
			catch (Exception exc)
			{
			    throw new Exception("Parsing error " + exc.Message);
			}
	        }

	        public override object Add(IValue left, IValue right)
	        {
	            // Example: byte 200 and "100" give the int 300, because byte addition is done in
	            // int.
	            return ((byte)left.GetValue()) + this.ParseByte(right);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            return ((byte)left.GetValue()) - this.ParseByte(right);
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ParsingByteOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// A string on the left and a byte on the right, through ParsingByteOperation with the
	    /// operands swapped.
	    /// </summary>
	    private sealed class ReversedParsingByteOperation : ParsingByteOperation
	    {
	        public static readonly ReversedParsingByteOperation Instance9 = new ReversedParsingByteOperation();

	        public override object Add(IValue left, IValue right)
	        {
	            return base.Add(right, left);
	        }

	        public override object Subtract(IValue left, IValue right)
	        {
	            // Example: "3" against byte 10 gives -(10 - 3) = -7.
	            return -(int)base.Subtract(right, left);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // String to Byte conversion by parsing; for example "7" gives (byte)7.
	            return new ValueHolder(this.ParseByte(value));
	        }

	        public ReversedParsingByteOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Compares a byte on the left with a bool on the right, mapped to 1 or 0.
	    /// </summary>
	    private class ByteBoolOperation : InvalidOperation
	    {
	        public static readonly ByteBoolOperation Instance = new ByteBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            byte leftNumber = (byte)left.GetValue();
	            byte rightNumber = ((bool)right.GetValue()) ? ((byte)(1)) : ((byte)(0));
	            // The difference is computed in int, so 0 against true gives -1 rather than
	            // wrapping as a byte.
	            return (int)(leftNumber - rightNumber);
	        }

	        public override IValue Convert(IValue value)
	        {
	            // Any nonzero byte converts to true here, whereas the short, int, long, float,
	            // double and decimal handlers test for exactly 1.
	            return new ValueHolder((byte)value.GetValue() != 0);
	        }

	        public ByteBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Bool on the left, byte on the right, through ByteBoolOperation with the operands swapped
	    /// and the result negated.
	    /// </summary>
	    private sealed class ReversedByteBoolOperation : ByteBoolOperation
	    {
	        public static readonly ReversedByteBoolOperation Instance4 = new ReversedByteBoolOperation();

	        public override int Compare(IValue left, IValue right)
	        {
	            return (int)(-base.Compare(right, left));
	        }

	        public override IValue Convert(IValue value)
	        {
	            return value;
	        }

	        public ReversedByteBoolOperation()
	        {
	        }
	    }

	    /// <summary>
	    /// Default holders handed out by FromTypeCode. Each field is created once, when the class
	    /// is first used, and the same object is returned on every matching call.
	    /// </summary>
	    private sealed class SharedValues
	    {
	        public static readonly IValue ZeroByte = new ValueHolder((byte)(0));
	        public static readonly IValue ZeroShort = new ValueHolder((short)(0));
	        public static readonly IValue ZeroInt = new ValueHolder((0));
	        public static readonly IValue ZeroLong = new ValueHolder((long)(0));
	        public static readonly IValue ZeroFloat = new ValueHolder((0f));
	        public static readonly IValue ZeroDouble = new ValueHolder((0d));
	        public static readonly IValue EmptyString = new ValueHolder("");
	        public static readonly IValue True = new ValueHolder(true);
	        /// <summary>
	        /// DateTime.Now is read once, when the class is initialised, so CurrentTime keeps that
	        /// moment and not the time of each request.
	        /// </summary>
	        public static readonly IValue CurrentTime = new ValueHolder(System.DateTime.Now);
	        public static readonly IValue ZeroDecimal = new ValueHolder(new decimal(0));
	        /// <summary>
	        /// Holder of null, returned for any code FromTypeCode does not list.
	        /// </summary>
	        public static readonly IValue NullValue = new ValueHolder(null);

	        public SharedValues()
	        {
	        }
	    }

	    /// <summary>
	    /// Enum-like set of kinds. Each instance takes the next ordinal as the static fields are
	    /// initialised in textual order, giving Byte 0, Short 1, Int 2, Long 3, Float 4, Double 5,
	    /// String 6, Bool 7, DateTime 8, Decimal 9 and Null 10. These ordinals index the rows and
	    /// columns of the operations table, so adding or reordering fields means rebuilding the
	    /// table to match.
	    /// </summary>
	    public sealed class ValueKind : IComparable<ValueKind>
	    {
	        private int ordinal = 0;
	        private static int nextOrdinal = 0;
	        public static readonly ValueKind Byte = new ValueKind();
	        public static readonly ValueKind Short = new ValueKind();
	        public static readonly ValueKind Int = new ValueKind();
	        public static readonly ValueKind Long = new ValueKind();
	        public static readonly ValueKind Float = new ValueKind();
	        public static readonly ValueKind Double = new ValueKind();
	        public static readonly ValueKind String = new ValueKind();
	        public static readonly ValueKind Bool = new ValueKind();
	        public static readonly ValueKind DateTime = new ValueKind();
	        public static readonly ValueKind Decimal = new ValueKind();
	        public static readonly ValueKind Null = new ValueKind();

	        private ValueKind()
	        {
	            // Post-increment: the first instance gets 0, and the counter ends at 11 after
	            // Null.
	            this.ordinal = nextOrdinal++;
	        }

	        public int Ordinal()
	        {
	            return this.ordinal;
	        }

	        public int CompareTo(ValueKind other)
	        {
	            // Ordinal difference, which cannot overflow with ordinals from 0 to 10; for
	            // example Bool compared to Int gives 7 - 2 = 5.
	            return this.ordinal - other.ordinal;
	        }
	    }

	    /// <summary>
	    /// Indexed [left kind ordinal][right kind ordinal], with 11 rows of 11 handlers.
	    /// </summary>
	    private static readonly TypeOperation[][] operations;

	    /// <summary>
	    /// Rows and columns both follow the ValueKind ordinals. A mixed cell holds either a handler
	    /// written for that operand order or a Reversed one that swaps into the mirrored handler;
	    /// for example row 1 (Short), column 0 (Byte) holds ReversedByteShortOperation because
	    /// ByteShortOperation expects the byte on the left.
	    /// </summary>
	    static DynamicValue()
	    {
	        // Column 6 (String) holds Parsing handlers that read the right string as the row's
	        // type, and row 6 holds their Reversed forms. The DateTime row and column use
	        // ObjectOperation except where paired with String, and the Null row and column use it
	        // throughout.
	        operations = new TypeOperation[][]
	        {
	            new TypeOperation[]{ByteOperation.Instance,ByteShortOperation.Instance,ByteIntOperation.Instance,ByteLongOperation.Instance,ByteFloatOperation.Instance,ByteDoubleOperation.Instance,ParsingByteOperation.Instance8,ByteBoolOperation.Instance,ObjectOperation.Instance,ReversedByteDecimalOperation.Instance3,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteShortOperation.Instance11,ShortOperation.Instance,ShortIntOperation.Instance,ShortLongOperation.Instance,ShortFloatOperation.Instance,ShortDoubleOperation.Instance,ParsingShortOperation.Instance15,ShortBoolOperation.Instance,ObjectOperation.Instance,ReversedDecimalShortOperation.Instance38,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteIntOperation.Instance5,IntShortOperation.Instance,IntOperation.Instance,IntLongOperation.Instance,IntFloatOperation.Instance,IntDoubleOperation.Instance,ParsingIntOperation.Instance21,IntBoolOperation.Instance,ObjectOperation.Instance,ReversedDecimalIntOperation.Instance32,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteLongOperation.Instance6,LongShortOperation.Instance,LongIntOperation.Instance,LongOperation.Instance,LongFloatOperation.Instance,LongDoubleOperation.Instance,ParsingLongOperation.Instance14,LongBoolOperation.Instance,ObjectOperation.Instance,ReversedDecimalLongOperation.Instance29,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteFloatOperation.Instance10,FloatShortOperation.Instance,FloatIntOperation.Instance,FloatLongOperation.Instance,FloatOperation.Instance,FloatDoubleOperation.Instance,ParsingFloatOperation.Instance16,FloatBoolOperation.Instance,ObjectOperation.Instance,ReversedDecimalFloatOperation.Instance34,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteDoubleOperation.Instance12,DoubleShortOperation.Instance,DoubleIntOperation.Instance,DoubleLongOperation.Instance,DoubleFloatOperation.Instance,DoubleOperation.Instance,ParsingDoubleOperation.Instance18,DoubleBoolOperation.Instance,ObjectOperation.Instance,ReversedDecimalDoubleOperation.Instance36,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedParsingByteOperation.Instance9,ReversedParsingShortOperation.Instance24,ReversedParsingIntOperation.Instance26,ReversedParsingLongOperation.Instance23,ReversedParsingFloatOperation.Instance17,ReversedParsingDoubleOperation.Instance19,StringOperation.Instance42,BoolOperation.Instance,DateTimeOperation.Instance13,ReversedParsingDecimalOperation.Instance39,ObjectOperation.Instance},
	            new TypeOperation[]{ReversedByteBoolOperation.Instance4,ReversedShortBoolOperation.Instance41,ReversedIntBoolOperation.Instance43,ReversedLongBoolOperation.Instance22,ReversedFloatBoolOperation.Instance27,ReversedDoubleBoolOperation.Instance25,ReversedBoolOperation.Instance20,ObjectOperation.Instance,ObjectOperation.Instance,ReversedDecimalBoolOperation.Instance7,ObjectOperation.Instance},
	            new TypeOperation[]{ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,DateTimeStringOperation.Instance40,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance},
	            new TypeOperation[]{ByteDecimalOperation.Instance2,DecimalShortOperation.Instance37,DecimalIntOperation.Instance31,DecimalLongOperation.Instance28,DecimalFloatOperation.Instance33,DecimalDoubleOperation.Instance35,ParsingDecimalOperation.Instance30,DecimalBoolOperation.Instance,ObjectOperation.Instance,DecimalOperation.Instance,ObjectOperation.Instance},
	            new TypeOperation[]{ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance,ObjectOperation.Instance},
	        };
	    }

	    /// <summary>
	    /// Boxed content; the kind below is recomputed from it on every assignment through
	    /// SetValue.
	    /// </summary>
	    private object content = null;

	    /// <summary>
	    /// Cached GetKind result for the content, read by KindIndex to choose a table row or
	    /// column.
	    /// </summary>
	    private ValueKind kind;

	    /// <summary>
	    /// An ExcelDate input is unwrapped through GH(), the same call ParseDate uses to obtain a
	    /// DateTime, so it is stored with the DateTime kind. Any other value, including null, is
	    /// stored as given.
	    /// </summary>
	    protected DynamicValue(object value)
	    {
	        if (value != null && value is ExcelDate)
		{
		    value = ((ExcelDate)value).GH();
		}
	        this.SetValue(value);
	    }

	    /// <summary>
	    /// Computes the kind from the same value it stores, so the two stay consistent; table
	    /// lookups read the kind while handlers unbox GetValue().
	    /// </summary>
	    private void SetValue(object value)
	    {
	        this.kind = DynamicValue.GetKind(value);
	        this.content = value;
	    }

	    /// <summary>
	    /// Ordinal of the stored kind, from 0 to 10, used directly as an index into operations.
	    /// </summary>
	    public int KindIndex()
	    {
	        return (int)this.kind.Ordinal();
	    }

	    public virtual object GetValue()
	    {
	        return this.content;
	    }

	    /// <summary>
	    /// Public way to replace the content. Unlike UpdateValue, it recomputes the kind.
	    /// </summary>
	    public virtual void Assign(object value)
	    {
	        this.SetValue(value);
	    }

	    /// <summary>
	    /// Called by the Parsing handlers, the bool parser and the date parsers with the converted
	    /// form of a string operand. This version ignores the value, so the content keeps its
	    /// string kind.
	    /// </summary>
	    public virtual void UpdateValue(object value)
	    {
	    }

	    /// <summary>
	    /// Null content hashes to -1; otherwise the content's own hash code is used.
	    /// </summary>
	    public override int GetHashCode()
	    {
	        return (int)(this.IsNull() ? -1 : this.content.GetHashCode());
	    }

	    /// <summary>
	    /// Equality means CompareTo2 returns 0, so values of different kinds can be equal, for
	    /// example int 3 and long 3 through IntLongOperation. Exceptions from the comparison
	    /// propagate to the caller.
	    /// </summary>
	    public virtual bool Equals(IValue other)
	    {
	        return CompareTo2(other) == 0;
	    }

	    public virtual bool IsNull()
	    {
	        return (this.content == null);
	    }

	    public virtual int CompareTo2(IValue other)
	    {
	        try
		{
		    // Nulls are handled first: two nulls are equal, a non-null value is Int32.MaxValue
		    // above a null one, and a null value is -2147483647 below a non-null one, so nulls
		    // sort first. Otherwise the handler at [this kind][other kind] compares with this as
		    // the left operand; for example int 5 against double 7.5 uses IntDoubleOperation and
		    // gives -1.
		    return (int)(other == null || other.IsNull() ? (this.IsNull() ? 0 : System.Int32.MaxValue) :
		        this.IsNull() ? -2147483647 :
		            operations[this.KindIndex()][other.KindIndex()].Compare(this, other));
		}
		catch (Exception exc)
		{
		    // A handler failure, such as an InvalidCastException or a parse error, is rethrown
		    // with the runtime types of both values and the original kept as the inner exception.
		    // The message names other's type before this one's.
		    throw new Exception("Cannot compare data type of " + other.GetValue().GetType().ToString() + " to " + this.GetValue().GetType().ToString() + " [" + exc.Message + "]", exc);
		}
	    }

	    /// <summary>
	    /// Maps the runtime type to a kind with exact type tests. A type not listed here, such as
	    /// char or uint, gets the Null kind even though the value is not null, which routes it to
	    /// ObjectOperation.
	    /// </summary>
	    private static ValueKind GetKind(object value)
	    {
	        if (value == null)
	        {
	            return ValueKind.Null;
	        }
	        else if (value is System.Int64)
	        {
	            return ValueKind.Long;
	        }
	        else if (value is System.Int32)
	        {
	            return ValueKind.Int;
	        }
	        else if (value is System.Double)
	        {
	            return ValueKind.Double;
	        }
	        else if (value is System.Single)
	        {
	            return ValueKind.Float;
	        }
	        else if (value is System.Boolean)
	        {
	            return ValueKind.Bool;
	        }
	        else if (value is System.String)
	        {
	            return ValueKind.String;
	        }
	        else if (value is System.DateTime)
	        {
	            return ValueKind.DateTime;
	        }
	        else if (value is System.Int16)
	        {
	            return ValueKind.Short;
	        }
	        else if (value is System.Byte)
	        {
	            return ValueKind.Byte;
	        }
	        else if (value is System.Decimal)
	        {
	            return ValueKind.Decimal;
	        }
	        else
	        {
	            // Fallback for unlisted types; IsNull still reports false for such content.
	            return ValueKind.Null;
	        }
	    }

	    public static IValue Add(IValue left, IValue right)
	    {
	        // A null on either side gives a holder of null without consulting the table. Otherwise
	        // the result's runtime type follows the handler: for example short 2 plus short 3
	        // gives an int 5, and number-with-bool cells throw.
	        return left.IsNull() || right.IsNull() ? new ValueHolder(null) : new ValueHolder(operations[left.KindIndex()][right.KindIndex()].Add(left, right));
	    }

	    public static IValue Subtract(IValue left, IValue right)
	    {
	        // Same null rule as Add. For pairs served by ObjectOperation the result is an ordering
	        // value rather than a difference; for example two DateTimes give their CompareTo
	        // result.
	        return left.IsNull() || right.IsNull() ? new ValueHolder(null) : new ValueHolder(operations[left.KindIndex()][right.KindIndex()].Subtract(left, right));
	    }

	    /// <summary>
	    /// Does not use the table: the content's runtime type is tested directly, and every numeric
	    /// result except decimal is a double.
	    /// </summary>
	    public static IValue Divide(IValue value, int divisor)
	    {
	        // A null value, null content or a zero divisor returns EmptyValue.N before any
	        // division takes place, so a zero divisor raises no DivideByZeroException here.
	        if (value == null || value.IsNull() || divisor == 0)
		{
		    return EmptyValue.N;
		}
	        object number = value.GetValue();
	        if (number is float)
		{
		    // Example: float 7.5f divided by 2 gives the double 3.75.
		    return new ValueHolder((float)number / ((double)divisor));
		}
	        if (number is double)
		{
		    return new ValueHolder((double)number / divisor);
		}
	        if (number is short)
		{
		    return new ValueHolder((short)number / ((double)divisor));
		}
	        if (number is int)
		{
		    // Example: int 7 divided by 2 gives 3.5, not 3, because the divisor is cast to double
		    // first.
		    return new ValueHolder((int)number / ((double)divisor));
		}
	        if (number is long)
		{
		    return new ValueHolder((long)number / ((double)divisor));
		}
	        if (number is byte)
		{
		    return new ValueHolder((byte)number / ((double)divisor));
		}
	        if (number is decimal)
		{
		    // A decimal stays decimal; for example 7m divided by 2 gives 3.5m.
		    return new ValueHolder((decimal)number / divisor);
		}
	        // Bool, string, DateTime and unlisted types fall through to EmptyValue.N.
	        return EmptyValue.N;
	    }

	    /// <summary>
	    /// Returns one of the shared SharedValues holders for each recognised code. Codes 5, 6 and
	    /// 17 all give the same CurrentTime holder, and callers receive the same instances on every
	    /// call, not copies.
	    /// </summary>
	    public static IValue FromTypeCode(int typeCode)
	    {
	        switch (typeCode)
		{
		    case 2:
			{
			    return SharedValues.ZeroByte;
			}

		    case 16:
			{
			    return SharedValues.EmptyString;
			}

		    case 11:
			{
			    return SharedValues.ZeroInt;
			}

		    case 12:
			{
			    return SharedValues.ZeroLong;
			}

		    case 10:
			{
			    return SharedValues.ZeroShort;
			}

		    case 3:
			{
			    // Code 3 gives the shared True holder.
			    return SharedValues.True;
			}

		    case 15:
			{
			    return SharedValues.ZeroFloat;
			}

		    case 8:
			{
			    return SharedValues.ZeroDouble;
			}

		    case 7:
			{
			    return SharedValues.ZeroDecimal;
			}

		    case 6:
			{
			    return SharedValues.CurrentTime;
			}

		    case 5:
			{
			    return SharedValues.CurrentTime;
			}

		    case 17:
			{
			    return SharedValues.CurrentTime;
			}

		}
	        // Any code without a case, including negative ones, falls through to the null holder.
	        return SharedValues.NullValue;
	    }

	    /// <summary>
	    /// kindIndex is a target ValueKind ordinal used as the table column. A null value, or one
	    /// with null content, is returned as is.
	    /// </summary>
	    public static IValue ConvertTo(IValue value, int kindIndex)
	    {
	        try
		{
		    // Only handlers whose Convert builds a new holder actually convert: int 5 to ordinal 5
		    // (Double) gives 5.0, and string "42" to ordinal 2 (Int) gives 42. Cells such as Int
		    // to Short, or any non-string kind to DateTime, return the input unchanged.
		    return value == null || value.IsNull() ? value : operations[value.KindIndex()][kindIndex].Convert(value);
		}
		catch (Exception exc)
		{
		    // A kindIndex outside 0 to 10 raises IndexOutOfRangeException, and that or any parse
		    // failure is rethrown here with the value's runtime type and the original as the inner
		    // exception.
		    throw new Exception("Cannot convert value of type " + value.GetValue().GetType().ToString() + " [" + exc.Message + "]", exc);
		}
	    }
	}
}
