/*
 * Wraps one runtime value with a small integer type code and does comparison, addition,
 * subtraction, division and type conversion between such wrapped values. The constructor
 * normalizes the incoming object, and SetValue derives the type code from its runtime type. That
 * code picks a row and a column in a static 14-by-14 table of TypeOperations singletons, which the
 * static constructor builds once. Pd, k, F and the conversion entry points test for null values
 * first and only then dispatch to the table entry for the pair (left code, right code).
 * Reversed-pair classes mostly reuse the forward class by swapping operands and negating results,
 * parsing operations pass parsed strings back to the operand through Kl, and pairs without a
 * dedicated class use DefaultOperations.
 */
using System;

namespace rfo230H
{
	/// <summary>
	/// Subclasses must supply rH, which StringDateOps and DateStringOps pass as the sqlType when
	/// they parse the string side of a date comparison. Kl and rf are virtual hooks that subclasses
	/// may override.
	/// </summary>
	internal abstract class AsP : Asc
	{
		/// <summary>
		/// Cached classification of storedValue. Only SetValue writes it, so it matches what TypeOf
		/// returns for the current value.
		/// </summary>
		private AsP.cw typeCode;
		/// <summary>
		/// Dispatch table read as operations[leftCode][rightCode], using cw indices 0 through 13.
		/// It is filled once by the static constructor and read by Pd, k, the subtraction F and the
		/// conversion F.
		/// </summary>
		private static AsP.TypeOperations[][] operations;
		/// <summary>
		/// Supplies the sqlType used to parse a string operand as a date when the other operand is
		/// this value.
		/// </summary>
		public abstract int rH();
		/// <summary>
		/// The wrapped object. Null is the state that rP reports, and every operation checks it
		/// before dispatching.
		/// </summary>
		private object storedValue = null;

		/// <summary>
		/// Normalization must come before SetValue so that the type code is computed from the
		/// stored form. For example, a DateTime is classified as a date, code 8, only after it has
		/// been wrapped in an oc.
		/// </summary>
		protected AsP(object value, bool convertTimes) {
			value = NormalizeValue(value, convertTimes);
			SetValue(value);
		}
		/// <summary>
		/// Returns the object that will actually be stored. A DateTime becomes an oc. An oc becomes
		/// an EI only when convertTimes is true and its Ye() equals 2. Every other object,
		/// including null, passes through unchanged.
		/// </summary>
		private static object NormalizeValue(object value, bool convertTimes) {
			object result;
			if (value is oc) {
				oc date = (oc)value;
				if (convertTimes && date.Ye() == 2) {
					result = ToTime(date);
				} else {
					result = date;
				}
			} else if (value is System.DateTime) {
				// Without this wrap a DateTime would fall through TypeOf to code 13, whose whole
				// table row is the fallback entry.
				result = new oc((System.DateTime)value);
			} else {
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Builds an EI from four components of the date, read through Yt, YD, Yc and YF.
		/// NormalizeValue, TimeStringOps.ParseTime and TimeDateOps all share this conversion.
		/// </summary>
		private static rfo230H.EI ToTime(oc date) {
			rfo230H.EI time = rfo230H.EI.w(date.Yt(), date.YD(), date.Yc(), date.YF());
			return time;
		}
		/// <summary>
		/// Produces a readable type name for error messages by matching the value's type code
		/// against each cw constant in turn.
		/// </summary>
		private static string TypeName(Asc value) {
			int code = value.rg();
			string name;
			if (code == AsP.cw.chj.t()) {
				name = "byte";
			} else if (code == AsP.cw.l.t()) {
				name = "short";
			} else if (code == AsP.cw.o.t()) {
				name = "integer";
			} else if (code == AsP.cw.d.t()) {
				name = "long";
			} else if (code == AsP.cw.C.t()) {
				name = "float";
			} else if (code == AsP.cw.k.t()) {
				name = "double";
			} else if (code == AsP.cw.i.t()) {
				name = "string";
			} else if (code == AsP.cw.S.t()) {
				name = "boolean";
			} else if (code == AsP.cw.h.t()) {
				name = "date";
			} else if (code == AsP.cw.X.t()) {
				name = "decimal";
			} else if (code == AsP.cw.p.t()) {
				name = "binary";
			} else if (code == AsP.cw.a.t()) {
				name = "time";
			} else if (code == AsP.cw.chk.t()) {
				name = "uuid";
			} else {
				// Reached for code 13, which has no name of its own. It reports the runtime type
				// name of the stored object instead.
				name = value.rf().GetType().ToString();
			}
			return name;
		}
		/// <summary>
		/// Writes the type code and the value together. Both the constructor and KH go through
		/// here, so the two fields are updated as a pair.
		/// </summary>
		private void SetValue(object value) {
			typeCode = TypeOf(value);
			this.storedValue = value;
		}
		/// <summary>
		/// Returns the index of the cached type code. This is the number used as a row or a column
		/// into operations.
		/// </summary>
		public int rg() {
			int code = typeCode.t();
			return code;
		}
		public virtual object rf() {
			object value = this.storedValue;
			return value;
		}
		/// <summary>
		/// Replaces the stored value and reclassifies it, so later operations may dispatch through
		/// a different table row.
		/// </summary>
		public virtual void KH(object value) {
			SetValue(value);
		}
		/// <summary>
		/// Left empty here. Parsing operations call it on an operand with the parsed result, for
		/// example the int parsed from a string, so an override can keep the converted form. AsP
		/// itself keeps the original object.
		/// </summary>
		public virtual void Kl(object value) {}
		/// <summary>
		/// Folds a 64-bit tick count into 32 bits by XOR-ing its high and low halves. For ticks
		/// 0x0000000100000003 the halves are 1 and 3, which gives 2.
		/// </summary>
		private static int HashTicks(long ticks) {
			int hash = (int)(ticks >> 32) ^ (int)ticks;
			return hash;
		}
		public override int GetHashCode() {
			// A null value hashes to -1. An oc hashes by its e() tick count through HashTicks.
			// Anything else uses the stored object's own hash code.
			int hash = rP() ? -1 : this.storedValue is oc ? HashTicks(((oc)this.storedValue).e()) : this.storedValue.GetHashCode();
			return hash;
		}
		/// <summary>
		/// Equality is defined through Pd. Two null values are equal, a null value never equals a
		/// non-null one, and mixed types are equal when their pair entry compares them as 0, as
		/// with int 1 and long 1.
		/// </summary>
		public virtual bool R(Asc other, AQu context) {
			bool equal = Pd(other, context) == 0;
			return equal;
		}
		public virtual bool rP() {
			bool isNull = this.storedValue == null;
			return isNull;
		}
		/// <summary>
		/// Null handling comes first. Two nulls give 0, a non-null value against a null other gives
		/// int.MaxValue, and a null value against a non-null other gives -2147483647. Only two
		/// non-null values reach the table entry for (this code, other code).
		/// </summary>
		public virtual int Pd(Asc other, AQu context) {
			try {
				// As a trace, int 3 compared with the string "5" looks up row 2, column 6, which
				// is IntStringOps. That entry parses "5" and returns -1.
				return other == null || other.rP() ? rP() ? 0 : int.MaxValue : rP() ? -2147483647 : operations[rg()][other.rg()].Compare(this, other, context);
			} catch (System.Exception ex) {
				string thisType = TypeName(this);
				string otherType = TypeName(other);
				string message = "Cannot compare data type of " + otherType + " to " + thisType + " [" + ex.Message + "]";
				throw new System.Exception(message, ex);
			}
		}
		/// <summary>
		/// Maps the runtime type of a stored object to its cw constant. Null and any unlisted type,
		/// such as char or uint, both map to Q, code 13.
		/// </summary>
		private static AsP.cw TypeOf(object value) {
			AsP.cw type;
			if (value == null) {
				type = AsP.cw.Q;
			} else if (value is long) {
				type = AsP.cw.d;
			} else if (value is int) {
				type = AsP.cw.o;
			} else if (value is double) {
				type = AsP.cw.k;
			} else if (value is float) {
				type = AsP.cw.C;
			} else if (value is bool) {
				type = AsP.cw.S;
			} else if (value is string) {
				type = AsP.cw.i;
			} else if (value is oc) {
				type = AsP.cw.h;
			} else if (value is short) {
				type = AsP.cw.l;
			} else if (value is byte) {
				type = AsP.cw.chj;
			} else if (value is decimal) {
				type = AsP.cw.X;
			} else if (value is byte[]) {
				type = AsP.cw.p;
			} else if (value is rfo230H.EI) {
				type = AsP.cw.a;
			} else if (value is System.Guid) {
				type = AsP.cw.chk;
			} else {
				type = AsP.cw.Q;
			}
			return type;
		}
		/// <summary>
		/// Adds two values. If either is null, the result is a new null-valued Asn. Otherwise the
		/// table entry's Add result is wrapped in a new Asn. Unlike Pd, exceptions from the entry
		/// pass through without being rewrapped.
		/// </summary>
		public static Asc k(Asc left, Asc right, AQu context) {
			Asc result = left.rP() || right.rP() ? new Asn((object)null) : new Asn(operations[left.rg()][right.rg()].Add(left, right, context));
			return result;
		}
		/// <summary>
		/// Subtracts right from left under the same null rule as k. For dates, times, binaries,
		/// uuids and fallback pairs, the entry's Subtract returns a comparison result rather than a
		/// difference.
		/// </summary>
		public static Asc F(Asc left, Asc right, AQu context) {
			Asc result = left.rP() || right.rP() ? new Asn((object)null) : new Asn(operations[left.rg()][right.rg()].Subtract(left, right, context));
			return result;
		}
		/// <summary>
		/// Divides a numeric value by a long divisor. A null reference, a null-valued operand, a
		/// zero divisor or a non-numeric stored object yields AMA.c.
		/// </summary>
		public static Asc j(Asc value, long divisor) {
			Asc result;
			if (value == null || value.rP() || divisor == 0L) {
				result = AMA.c;
			} else {
				object number = value.rf();
				if (number is float) {
					// Float, double, short, int, long and byte are all divided in double
					// arithmetic, so the quotient never truncates.
					result = new Asn((double)(float)number / (double)divisor);
				} else if (number is double) {
					result = new Asn((double)number / divisor);
				} else if (number is short) {
					result = new Asn((double)(short)number / (double)divisor);
				} else if (number is int) {
					// For int 7 and divisor 2, the double division gives 3.5, not the integer 3.
					result = new Asn((double)(int)number / (double)divisor);
				} else if (number is long) {
					result = new Asn((double)(long)number / (double)divisor);
				} else if (number is byte) {
					result = new Asn((double)(byte)number / (double)divisor);
				} else if (number is decimal) {
					// Decimal stays in decimal arithmetic, so 1m divided by 3 gives
					// 0.3333333333333333333333333333.
					result = new Asn((decimal)number / (decimal)divisor);
				} else {
					result = AMA.c;
				}
			}
			return result;
		}
		/// <summary>
		/// Picks the shared default value for a sqlType. M then uses that default's type code as
		/// the conversion target.
		/// </summary>
		public static Asc D(int sqlType, AQu context) {
			Asc result;
			// For sqlType 2, context.wg() chooses between the time default and the byte default.
			// Every other sqlType goes through the switch.
			if (sqlType == 2 && context.wg()) {
				result = DefaultValues.TimeValue;
			} else {
				switch (sqlType) {
					case 2:
					result = DefaultValues.ByteValue;
					break;

					case 16:
					result = DefaultValues.StringValue;
					break;

					case 11:
					result = DefaultValues.IntValue;
					break;

					case 12:
					result = DefaultValues.LongValue;
					break;

					case 10:
					result = DefaultValues.ShortValue;
					break;

					case 3:
					result = DefaultValues.BoolValue;
					break;

					case 15:
					result = DefaultValues.FloatValue;
					break;

					case 8:
					result = DefaultValues.DoubleValue;
					break;

					// Two sqlTypes share the decimal default, and three share the date default
					// below.
					case 7:
					case 21:
					result = DefaultValues.DecimalValue;
					break;

					case 6:
					case 5:
					case 17:
					result = DefaultValues.DateValue;
					break;

					case 1:
					result = DefaultValues.BinaryValue;
					break;

					// Any sqlType not listed falls to the shared null-valued default.
					default:
					result = DefaultValues.NullValue;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Converts value toward the type whose code is targetType by calling ConvertValue on the
		/// entry at (value code, targetType). A null reference or a null-valued operand is returned
		/// as it is.
		/// </summary>
		public static Asc F(Asc value, int targetType, int sqlType, AQu context) {
			try {
				// targetType is used directly as a column index, so it must lie between 0 and 13.
				return value == null || value.rP() ? value : operations[value.rg()][targetType].ConvertValue(value, sqlType, context);
			} catch (System.Exception ex) {
				string typeName = TypeName(value);
				string message = "Cannot convert value of type " + typeName + " [" + ex.Message + "]";
				throw new System.Exception(message, ex);
			}
		}
		/// <summary>
		/// Converts value to the type of D's default for sqlType. The sqlType only selects a target
		/// type code, and the actual conversion comes from the table entry.
		/// </summary>
		public static Asc M(Asc value, int sqlType, AQu context) {
			Asc result = F(value, D(sqlType, context).rg(), sqlType, context);
			return result;
		}
		/// <summary>
		/// Builds the dispatch table once. Rows and columns follow cw index order: byte, short,
		/// int, long, float, double, string, bool, date, decimal, binary, time, uuid, null.
		/// Reordering either the cw constants or these arrays would change every lookup.
		/// </summary>
		static AsP() {
			// DefaultOperations fills every pair without a dedicated class. It adds to null,
			// returns conversions unchanged, and compares only objects whose runtime types are
			// assignable one to the other.
			AsP.TypeOperations fallback = AsP.DefaultOperations.Instance;
			AsP.TypeOperations[][] table = new AsP.TypeOperations[14][];
			table[0] = new AsP.TypeOperations[] {
				AsP.ByteByteOps.Instance, AsP.ByteShortOps.Instance, AsP.ByteIntOps.Instance, AsP.ByteLongOps.Instance,
				AsP.ByteFloatOps.Instance, AsP.ByteDoubleOps.Instance, AsP.ByteStringOps.Instance, AsP.ByteBoolOps.Instance,
				fallback, AsP.ByteDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			table[1] = new AsP.TypeOperations[] {
				AsP.ShortByteOps.Instance, AsP.ShortShortOps.Instance, AsP.ShortIntOps.Instance, AsP.ShortLongOps.Instance,
				AsP.ShortFloatOps.Instance, AsP.ShortDoubleOps.Instance, AsP.ShortStringOps.Instance, AsP.ShortBoolOps.Instance,
				fallback, AsP.ShortDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			table[2] = new AsP.TypeOperations[] {
				AsP.IntByteOps.Instance, AsP.IntShortOps.Instance, AsP.IntIntOps.Instance, AsP.IntLongOps.Instance,
				AsP.IntFloatOps.Instance, AsP.IntDoubleOps.Instance, AsP.IntStringOps.Instance, AsP.IntBoolOps.Instance,
				fallback, AsP.IntDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			table[3] = new AsP.TypeOperations[] {
				AsP.LongByteOps.Instance, AsP.LongShortOps.Instance, AsP.LongIntOps.Instance, AsP.LongLongOps.Instance,
				AsP.LongFloatOps.Instance, AsP.LongDoubleOps.Instance, AsP.LongStringOps.Instance, AsP.LongBoolOps.Instance,
				fallback, AsP.LongDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			table[4] = new AsP.TypeOperations[] {
				AsP.FloatByteOps.Instance, AsP.FloatShortOps.Instance, AsP.FloatIntOps.Instance, AsP.FloatLongOps.Instance,
				AsP.FloatFloatOps.Instance, AsP.FloatDoubleOps.Instance, AsP.FloatStringOps.Instance, AsP.FloatBoolOps.Instance,
				fallback, AsP.FloatDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			table[5] = new AsP.TypeOperations[] {
				AsP.DoubleByteOps.Instance, AsP.DoubleShortOps.Instance, AsP.DoubleIntOps.Instance, AsP.DoubleLongOps.Instance,
				AsP.DoubleFloatOps.Instance, AsP.DoubleDoubleOps.Instance, AsP.DoubleStringOps.Instance, AsP.DoubleBoolOps.Instance,
				fallback, AsP.DoubleDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			// The string row is the widest. A string pairs with every code except binary and the
			// null code, because each dedicated class parses the string before operating.
			table[6] = new AsP.TypeOperations[] {
				AsP.StringByteOps.Instance, AsP.StringShortOps.Instance, AsP.StringIntOps.Instance, AsP.StringLongOps.Instance,
				AsP.StringFloatOps.Instance, AsP.StringDoubleOps.Instance, AsP.StringStringOps.Instance, AsP.StringBoolOps.Instance,
				AsP.StringDateOps.Instance, AsP.StringDecimalOps.Instance, fallback, AsP.StringTimeOps.Instance, AsP.StringUuidOps.Instance, fallback
			};
			// A bool against a bool uses the fallback, which compares through bool's IComparable.
			table[7] = new AsP.TypeOperations[] {
				AsP.BoolByteOps.Instance, AsP.BoolShortOps.Instance, AsP.BoolIntOps.Instance, AsP.BoolLongOps.Instance,
				AsP.BoolFloatOps.Instance, AsP.BoolDoubleOps.Instance, AsP.BoolStringOps.Instance, fallback,
				fallback, AsP.BoolDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			// Dates pair only with strings, dates and times. A date against a number uses the
			// fallback, which throws because the two runtime types are not assignable.
			table[8] = new AsP.TypeOperations[] {
				fallback, fallback, fallback, fallback,
				fallback, fallback, AsP.DateStringOps.Instance, fallback,
				AsP.DateDateOps.Instance, fallback, fallback, AsP.DateTimeOps.Instance, fallback, fallback
			};
			table[9] = new AsP.TypeOperations[] {
				AsP.DecimalByteOps.Instance, AsP.DecimalShortOps.Instance, AsP.DecimalIntOps.Instance, AsP.DecimalLongOps.Instance,
				AsP.DecimalFloatOps.Instance, AsP.DecimalDoubleOps.Instance, AsP.DecimalStringOps.Instance, AsP.DecimalBoolOps.Instance,
				fallback, AsP.DecimalDecimalOps.Instance, fallback, fallback, fallback, fallback
			};
			// Binary values pair only with other binary values.
			table[10] = new AsP.TypeOperations[] {
				fallback, fallback, fallback, fallback,
				fallback, fallback, fallback, fallback,
				fallback, fallback, AsP.BinaryBinaryOps.Instance, fallback, fallback, fallback
			};
			// Times pair with strings, dates and times. The date pair converts the date side to an
			// EI before comparing.
			table[11] = new AsP.TypeOperations[] {
				fallback, fallback, fallback, fallback,
				fallback, fallback, AsP.TimeStringOps.Instance, fallback,
				AsP.TimeDateOps.Instance, fallback, fallback, AsP.TimeTimeOps.Instance, fallback, fallback
			};
			// Uuids pair only with strings and other uuids.
			table[12] = new AsP.TypeOperations[] {
				fallback, fallback, fallback, fallback,
				fallback, fallback, AsP.UuidStringOps.Instance, fallback,
				fallback, fallback, fallback, fallback, AsP.UuidUuidOps.Instance, fallback
			};
			// Row 13 is entirely fallback. It covers null values and stored objects that TypeOf
			// could not classify.
			table[13] = new AsP.TypeOperations[] {
				fallback, fallback, fallback, fallback,
				fallback, fallback, fallback, fallback,
				fallback, fallback, fallback, fallback, fallback, fallback
			};
			operations = table;
		}

		/// <summary>
		/// Contract for one ordered pair of type codes. Add and Subtract return a raw object that k
		/// and F wrap. Compare returns a signed ordering. ConvertValue turns the left operand's
		/// value toward the column's type.
		/// </summary>
		private abstract class TypeOperations {
			public abstract object Add(Asc left, Asc right, AQu context);
			public abstract object Subtract(Asc left, Asc right, AQu context);
			public abstract int Compare(Asc left, Asc right, AQu context);
			public abstract Asc ConvertValue(Asc value, int sqlType, AQu context);
		}
		private class DefaultOperations : AsP.TypeOperations {
			public static AsP.DefaultOperations Instance = new AsP.DefaultOperations();
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			/// <summary>
			/// Throws unless one stored object's runtime type is assignable from the other's. It
			/// then uses IComparable when both objects implement it, and otherwise the difference
			/// of their hash codes.
			/// </summary>
			private int CompareObjects(Asc left, Asc right) {
				object leftValue = left.rf();
				object rightValue = right.rf();
				bool compatible = leftValue.GetType().IsAssignableFrom(rightValue.GetType()) || rightValue.GetType().IsAssignableFrom(leftValue.GetType());
				if (!compatible) {
					string leftType = AsP.TypeName(left);
					string rightType = AsP.TypeName(right);
					throw new System.Exception("Impossible to cast type of " + leftType + " to " + rightType + " for value '" + leftValue.ToString() + "'");
				}
				int result;
				if (leftValue is System.IComparable && rightValue is System.IComparable) {
					result = ((System.IComparable)leftValue).CompareTo(rightValue);
				} else {
					// Two non-comparable objects with hash codes 10 and 4 compare as 6. Objects
					// with equal hash codes compare as 0.
					result = leftValue.GetHashCode() - rightValue.GetHashCode();
				}
				return result;
			}
			/// <summary>
			/// For fallback pairs, Subtract returns the comparison result rather than a difference.
			/// </summary>
			public override object Subtract(Asc left, Asc right, AQu context) {
				return CompareObjects(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return CompareObjects(left, right);
			}
			/// <summary>
			/// Fallback conversion leaves the value and its type code unchanged.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Date against date. It is also the base for the string and date pairs, which reuse
		/// CompareDates and ParseDate.
		/// </summary>
		private class DateDateOps : AsP.DefaultOperations {
			public static new AsP.DateDateOps Instance = new AsP.DateDateOps();
			/// <summary>
			/// Equals 86,400 seconds times 10,000,000 ticks per second.
			/// </summary>
			private static long TicksPerDay = 864000000000L;
			/// <summary>
			/// Compares the tick counts returned by e(). When dateOnly is set, each count is first
			/// rounded down to a whole multiple of TicksPerDay. So 2*TicksPerDay+5 and
			/// 2*TicksPerDay+900 both become 2*TicksPerDay and compare as 0.
			/// </summary>
			protected int CompareDates(oc left, oc right, bool dateOnly) {
				long leftTicks = left.e();
				long rightTicks = right.e();
				if (dateOnly) {
					leftTicks -= leftTicks % TicksPerDay;
					rightTicks -= rightTicks % TicksPerDay;
				}
				return leftTicks == rightTicks ? 0 : leftTicks > rightTicks ? 1 : -1;
			}
			/// <summary>
			/// Subtracting two dates yields the -1, 0 or 1 ordering, not an interval.
			/// </summary>
			public override object Subtract(Asc left, Asc right, AQu context) {
				return this.Compare(left, right, context);
			}
			/// <summary>
			/// Turns the operand's text into an oc with the parser from context.Uy(true). It uses
			/// iv when context.wK() is set, and otherwise M with the given sqlType. A null result
			/// becomes an exception about a bad literal.
			/// </summary>
			protected oc ParseDate(Asc value, int sqlType, AQu context) {
				string text = System.Convert.ToString(value.rf());
				oc date = context.wK() ? context.Uy(true).iv(text) : (oc)context.Uy(true).M(text, sqlType, 0);
				if (date == null) {
					throw new System.Exception("Wrong date/time/timestamp literal.");
				}
				return date;
			}
			/// <summary>
			/// The same wK flag that selects the iv parser also makes this comparison ignore the
			/// time within the day.
			/// </summary>
			public override int Compare(Asc left, Asc right, AQu context) {
				oc leftDate = (oc)left.rf();
				oc rightDate = (oc)right.rf();
				return this.CompareDates(leftDate, rightDate, context.wK());
			}
		}
		/// <summary>
		/// Handles a string on the left and a date on the right.
		/// </summary>
		private sealed class StringDateOps : AsP.DateDateOps {
			public static new AsP.StringDateOps Instance = new AsP.StringDateOps();
			/// <summary>
			/// Parses the string with the sqlType reported by the date operand's rH. It passes the
			/// parsed date back to the string operand through Kl before comparing.
			/// </summary>
			public override int Compare(Asc left, Asc right, AQu context) {
				oc leftDate = ParseDate(left, right.rH(), context);
				oc rightDate = (oc)right.rf();
				left.Kl(leftDate);
				return this.CompareDates(leftDate, rightDate, context.wK());
			}
			/// <summary>
			/// Converting toward the date column parses with the requested sqlType and wraps the
			/// resulting oc.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseDate(value, sqlType, context));
			}
		}
		/// <summary>
		/// Mirror of StringDateOps for a date on the left. The string on the right is parsed using
		/// the left operand's rH.
		/// </summary>
		private sealed class DateStringOps : AsP.DateDateOps {
			public static new AsP.DateStringOps Instance = new AsP.DateStringOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				oc leftDate = (oc)left.rf();
				oc rightDate = ParseDate(right, left.rH(), context);
				right.Kl(rightDate);
				return this.CompareDates(leftDate, rightDate, context.wK());
			}
			/// <summary>
			/// Converting a date toward the string column leaves the date value in place.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		private sealed class StringStringOps : AsP.DefaultOperations {
			public static new AsP.StringStringOps Instance = new AsP.StringStringOps();
			/// <summary>
			/// Addition concatenates the two strings, so "ab" and "cd" give "abcd".
			/// </summary>
			public override object Add(Asc left, Asc right, AQu context) {
				return (string)left.rf() + (string)right.rf();
			}
			/// <summary>
			/// context.wX() chooses between AkL.O and AkL.V. It is the same flag that makes
			/// ConvertValue lowercase the text.
			/// </summary>
			public override int Compare(Asc left, Asc right, AQu context) {
				return context.wX() ? AkL.O((string)left.rf(), (string)right.rf()) : AkL.V((string)left.rf(), (string)right.rf());
			}
			/// <summary>
			/// Turns any object into text with Convert.ToString, then lowercases it under the
			/// current culture when wX is set.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				string text = System.Convert.ToString(value.rf());
				return new Asn(context.wX() ? text.ToLower() : text);
			}
		}
		/// <summary>
		/// Short with float. The short is promoted, so sum and difference come out as float.
		/// Compare clamps to -1, 0 or 1.
		/// </summary>
		private class ShortFloatOps : AsP.TypeOperations {
			public static AsP.ShortFloatOps Instance = new AsP.ShortFloatOps();
			private float Difference(Asc left, Asc right) {
				return (short)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (short)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return this.Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (short)left.rf();
				float rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			/// <summary>
			/// Converting toward the float column widens the short to float.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((float)(short)value.rf());
			}
		}
		/// <summary>
		/// Int with float. The int is promoted to float, which holds integers exactly only up to
		/// 2^24, so int 16777217 compares equal to 16777216f.
		/// </summary>
		private class IntFloatOps : AsP.TypeOperations {
			public static AsP.IntFloatOps Instance = new AsP.IntFloatOps();
			private float Difference(Asc left, Asc right) {
				return (int)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (int)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (int)left.rf();
				float rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			/// <summary>
			/// Converting toward the float column rounds large ints in the same way.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((float)(int)value.rf());
			}
		}
		/// <summary>
		/// Short with double. Every short converts exactly, so the comparison is exact.
		/// </summary>
		private class ShortDoubleOps : AsP.TypeOperations {
			public static AsP.ShortDoubleOps Instance = new AsP.ShortDoubleOps();
			private double Difference(Asc left, Asc right) {
				return (short)left.rf() - (double)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (short)left.rf() + (double)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (short)left.rf();
				double rightValue = (double)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)(short)value.rf());
			}
		}
		/// <summary>
		/// Int with double. Every int converts exactly to double, so the result matches integer
		/// ordering.
		/// </summary>
		private class IntDoubleOps : AsP.TypeOperations {
			public static AsP.IntDoubleOps Instance = new AsP.IntDoubleOps();
			private double Difference(Asc left, Asc right) {
				return (int)left.rf() - (double)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (int)left.rf() + (double)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (int)left.rf();
				double rightValue = (double)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)(int)value.rf());
			}
		}
		/// <summary>
		/// Base for pairs that can be compared and converted but not added or subtracted, such as
		/// numbers with booleans. Both arithmetic methods raise the cast error.
		/// </summary>
		private abstract class NoArithmeticOperations : AsP.TypeOperations {
			private void ThrowCastError(Asc left, Asc right) {
				string leftType = AsP.TypeName(left);
				string rightType = AsP.TypeName(right);
				// The message names the left type, the right type and the left value's text.
				throw new System.Exception("Cannot cast data type of " + leftType + " to " + rightType + " for value '" + left.rf().ToString() + "'");
			}
			public override object Add(Asc left, Asc right, AQu context) {
				this.ThrowCastError(left, right);
				// This return only satisfies the signature, since ThrowCastError always throws.
				return null;
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				this.ThrowCastError(left, right);
				return null;
			}
		}
		/// <summary>
		/// Short with bool. A nonzero short counts as 1 and true counts as 1.
		/// </summary>
		private class ShortBoolOps : AsP.NoArithmeticOperations {
			public static AsP.ShortBoolOps Instance = new AsP.ShortBoolOps();
			/// <summary>
			/// The result is always -1, 0 or 1. Short 7 against true gives 1 - 1 = 0, and short 0
			/// against true gives -1.
			/// </summary>
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (short)left.rf() == 0 ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			/// <summary>
			/// Conversion yields true only for exactly 1, so short 7 converts to false even though
			/// Compare treats it like true.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((short)value.rf() == 1);
			}
		}
		/// <summary>
		/// Int with bool, following the same 0-or-1 mapping as ShortBoolOps.
		/// </summary>
		private class IntBoolOps : AsP.NoArithmeticOperations {
			public static AsP.IntBoolOps Instance = new AsP.IntBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (int)left.rf() == 0 ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Only int 1 converts to true. Int 2 and int -1 both convert to false.
				return new Asn((int)value.rf() == 1);
			}
		}
		/// <summary>
		/// Bool with short. Compare swaps the operands for ShortBoolOps and negates, so true
		/// against short 0 gives -(0 - 1) = 1.
		/// </summary>
		private sealed class BoolShortOps : AsP.ShortBoolOps {
			public static new AsP.BoolShortOps Instance = new AsP.BoolShortOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			/// <summary>
			/// Converting a bool toward a numeric column keeps the bool as it is.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Bool with int. It mirrors IntBoolOps the same way BoolShortOps mirrors ShortBoolOps.
		/// </summary>
		private sealed class BoolIntOps : AsP.IntBoolOps {
			public static new AsP.BoolIntOps Instance = new AsP.BoolIntOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Long with bool. Any nonzero long counts as 1.
		/// </summary>
		private class LongBoolOps : AsP.NoArithmeticOperations {
			public static AsP.LongBoolOps Instance = new AsP.LongBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (long)left.rf() == 0L ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Only long 1 converts to true.
				return new Asn((long)value.rf() == 1L);
			}
		}
		/// <summary>
		/// Bool with long, the negated mirror of LongBoolOps.
		/// </summary>
		private sealed class BoolLongOps : AsP.LongBoolOps {
			public static new AsP.BoolLongOps Instance = new AsP.BoolLongOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with bool. NaN is not equal to 0f, so it counts as 1 in Compare.
		/// </summary>
		private class FloatBoolOps : AsP.NoArithmeticOperations {
			public static AsP.FloatBoolOps Instance = new AsP.FloatBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (float)left.rf() == 0f ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Only exactly 1f converts to true. 0.999f converts to false.
				return new Asn((float)value.rf() == 1f);
			}
		}
		/// <summary>
		/// Bool with float, the negated mirror of FloatBoolOps.
		/// </summary>
		private sealed class BoolFloatOps : AsP.FloatBoolOps {
			public static new AsP.BoolFloatOps Instance = new AsP.BoolFloatOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with bool. A nonzero double, NaN included, counts as 1.
		/// </summary>
		private class DoubleBoolOps : AsP.NoArithmeticOperations {
			public static AsP.DoubleBoolOps Instance = new AsP.DoubleBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (double)left.rf() == 0d ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)value.rf() == 1d);
			}
		}
		/// <summary>
		/// Bool with double, the negated mirror of DoubleBoolOps.
		/// </summary>
		private sealed class BoolDoubleOps : AsP.DoubleBoolOps {
			public static new AsP.BoolDoubleOps Instance = new AsP.BoolDoubleOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// String with bool. The string is parsed into a bool before it is compared or converted.
		/// </summary>
		private class StringBoolOps : AsP.NoArithmeticOperations {
			public static AsP.StringBoolOps Instance = new AsP.StringBoolOps();
			/// <summary>
			/// Returns true when AkL.e matches the text against "true", "t" or "1". It returns
			/// false when the text matches "false", "f" or "0".
			/// </summary>
			private bool ParseBoolean(Asc value, Asc other, AQu context) {
				string text = (string)value.rf();
				bool result = AkL.e(text, "true") || AkL.e(text, "t") || AkL.e(text, "1");
				if (!result) {
					bool isFalse = AkL.e(text, "false") || AkL.e(text, "f") || AkL.e(text, "0");
					if (!isFalse) {
						// base.Subtract always throws the cast error, so text outside both lists
						// fails here instead of returning false.
						base.Subtract(value, other, context);
					}
				}
				return result;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				bool leftBool = ParseBoolean(left, right, context);
				// Passes the parsed bool back to the string operand before comparing as 1 or 0.
				left.Kl(leftBool);
				int leftValue = leftBool ? 1 : 0;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Passes the value as both operands, so a failure message names the string type
				// for both sides.
				return new Asn(ParseBoolean(value, value, context));
			}
		}
		/// <summary>
		/// Bool with string. It swaps the operands so StringBoolOps parses the string, then
		/// negates: true against "f" gives -(0 - 1) = 1.
		/// </summary>
		private sealed class BoolStringOps : AsP.StringBoolOps {
			public static new AsP.BoolStringOps Instance = new AsP.BoolStringOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Short with string. The string is parsed as a short on every call. Compare returns the
		/// raw difference, so short 10 against "3" gives 7.
		/// </summary>
		private class ShortStringOps : AsP.TypeOperations {
			public static AsP.ShortStringOps Instance = new AsP.ShortStringOps();
			private int Difference(Asc left, Asc right) {
				return (short)left.rf() - this.ParseShort(right);
			}
			/// <summary>
			/// Parses with short.Parse under the current culture and passes the number back through
			/// Kl. Failures are rethrown with the text in the message, so "40000" fails because it
			/// exceeds short.MaxValue.
			/// </summary>
			protected short ParseShort(Asc value) {
				try {
					short number = short.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Error parsing '" + value.rf() + "' as short: " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				// Short plus short is computed as int, so short 30000 plus "30000" yields the int
				// 60000.
				return (short)left.rf() + this.ParseShort(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting a short toward the string column leaves the short unchanged.
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
		}
		/// <summary>
		/// Int with string. The string is parsed as an int each time. Unlike the short pair,
		/// Compare clamps to -1, 0 or 1.
		/// </summary>
		private class IntStringOps : AsP.TypeOperations {
			public static AsP.IntStringOps Instance = new AsP.IntStringOps();
			private int Difference(Asc left, Asc right) {
				return (int)left.rf() - ParseInt(right);
			}
			/// <summary>
			/// Parses with int.Parse under the current culture. It passes the number back through
			/// Kl and rethrows failures with the offending text.
			/// </summary>
			protected int ParseInt(Asc value) {
				try {
					int number = int.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Error parsing '" + value.rf() + "' as integer: " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (int)left.rf() + ParseInt(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (int)left.rf();
				int rightValue = ParseInt(right);
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
		}
		/// <summary>
		/// String with short. Every method delegates to ShortStringOps with the operands swapped.
		/// </summary>
		private sealed class StringShortOps : AsP.ShortStringOps {
			public static new AsP.StringShortOps Instance = new AsP.StringShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				// Uses the base Compare, which in ShortStringOps is the same signed difference as
				// Subtract. So "3" minus short 10 gives -(10 - 3) = -7.
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the short column parses the string and fails for non-numeric
				// or out-of-range text.
				return new Asn(this.ParseShort(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// String with int, delegating to IntStringOps with the operands swapped.
		/// </summary>
		private sealed class StringIntOps : AsP.IntStringOps {
			public static new AsP.StringIntOps Instance = new AsP.StringIntOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				// Negating the swapped difference restores left minus right, so "10" minus int 4
				// is -(4 - 10) = 6.
				return -(int)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseInt(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Long with string. The string is parsed as a long each time, and Compare clamps to -1, 0
		/// or 1.
		/// </summary>
		private class LongStringOps : AsP.TypeOperations {
			public static AsP.LongStringOps Instance = new AsP.LongStringOps();
			private long Difference(Asc left, Asc right) {
				return (long)left.rf() - ParseLong(right);
			}
			/// <summary>
			/// Parses with long.Parse under the current culture and passes the result back through
			/// Kl.
			/// </summary>
			protected long ParseLong(Asc value) {
				try {
					long number = long.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Error parsing '" + value.rf() + "' as long: " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (long)left.rf() + ParseLong(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				long leftValue = (long)left.rf();
				long rightValue = ParseLong(right);
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
		}
		/// <summary>
		/// String with long. It mirrors LongStringOps, and conversion toward the long column parses
		/// the text.
		/// </summary>
		private sealed class StringLongOps : AsP.LongStringOps {
			public static new AsP.StringLongOps Instance = new AsP.StringLongOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(long)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseLong(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Float with string. The string is parsed with float.Parse, whose accepted decimal
		/// separator depends on the current culture.
		/// </summary>
		private class FloatStringOps : AsP.TypeOperations {
			public static AsP.FloatStringOps Instance = new AsP.FloatStringOps();
			private float Difference(Asc left, Asc right) {
				return (float)left.rf() - ParseFloat(right);
			}
			/// <summary>
			/// Passes the parsed float back through Kl and rethrows failures with the text
			/// included.
			/// </summary>
			protected float ParseFloat(Asc value) {
				try {
					float number = float.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Error parsing '" + value.rf() + "' as float: " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (float)left.rf() + ParseFloat(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (float)left.rf();
				float rightValue = ParseFloat(right);
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
		}
		/// <summary>
		/// String with float. It mirrors FloatStringOps, and conversion toward the float column
		/// parses the text.
		/// </summary>
		private sealed class StringFloatOps : AsP.FloatStringOps {
			public static new AsP.StringFloatOps Instance = new AsP.StringFloatOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(float)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseFloat(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Double with string. The string is parsed with double.Parse under the current culture.
		/// </summary>
		private class DoubleStringOps : AsP.TypeOperations {
			public static AsP.DoubleStringOps Instance = new AsP.DoubleStringOps();
			private double Difference(Asc left, Asc right) {
				return (double)left.rf() - this.ParseDouble(right);
			}
			/// <summary>
			/// Passes the parsed double back through Kl and rethrows failures with the text
			/// included.
			/// </summary>
			protected double ParseDouble(Asc value) {
				try {
					double number = double.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Error parsing '" + value.rf() + "' as double: " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (double)left.rf() + this.ParseDouble(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return this.Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (double)left.rf();
				double rightValue = this.ParseDouble(right);
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
		}
		/// <summary>
		/// String with double. It mirrors DoubleStringOps, and conversion toward the double column
		/// parses the text.
		/// </summary>
		private sealed class StringDoubleOps : AsP.DoubleStringOps {
			public static new AsP.StringDoubleOps Instance = new AsP.StringDoubleOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(this.ParseDouble(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Long with float. The long is promoted to float before comparing, so longs beyond 2^24
		/// lose precision first.
		/// </summary>
		private class LongFloatOps : AsP.TypeOperations {
			public static AsP.LongFloatOps Instance = new AsP.LongFloatOps();
			private float Difference(Asc left, Asc right) {
				return (long)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (long)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (long)left.rf();
				float rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the float column rounds the long to the nearest float.
				return new Asn((float)(long)value.rf());
			}
		}
		/// <summary>
		/// Long with double. A long above 2^53 may round when promoted, so 9007199254740993
		/// compares equal to 9007199254740992.0.
		/// </summary>
		private class LongDoubleOps : AsP.TypeOperations {
			public static AsP.LongDoubleOps Instance = new AsP.LongDoubleOps();
			private double Difference(Asc left, Asc right) {
				return (long)left.rf() - (double)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (long)left.rf() + (double)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (long)left.rf();
				double rightValue = (double)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)(long)value.rf());
			}
		}
		/// <summary>
		/// Short with short. Sum and difference come out as int, and Compare returns the raw
		/// difference, so 5 against 7 gives -2.
		/// </summary>
		private sealed class ShortShortOps : AsP.TypeOperations {
			public static AsP.ShortShortOps Instance = new AsP.ShortShortOps();
			private int Difference(Asc left, Asc right) {
				return (short)left.rf() - (short)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (short)left.rf() + (short)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Int with int. Compare clamps to -1, 0 or 1. A raw difference such as int.MaxValue minus
		/// -1 would not fit in an int.
		/// </summary>
		private sealed class IntIntOps : AsP.TypeOperations {
			public static AsP.IntIntOps Instance = new AsP.IntIntOps();
			private int Difference(Asc left, Asc right) {
				return (int)left.rf() - (int)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (int)left.rf() + (int)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (int)left.rf();
				int rightValue = (int)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Short with int. The short widens to int for arithmetic and comparison.
		/// </summary>
		private class ShortIntOps : AsP.TypeOperations {
			public static AsP.ShortIntOps Instance = new AsP.ShortIntOps();
			private int Difference(Asc left, Asc right) {
				return (short)left.rf() - (int)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (short)left.rf() + (int)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (short)left.rf();
				int rightValue = (int)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the int column widens the short.
				return new Asn((int)(short)value.rf());
			}
		}
		/// <summary>
		/// Short with long. The short widens to long, so sums and differences come out as long.
		/// </summary>
		private class ShortLongOps : AsP.TypeOperations {
			public static AsP.ShortLongOps Instance = new AsP.ShortLongOps();
			private long Difference(Asc left, Asc right) {
				return (short)left.rf() - (long)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (short)left.rf() + (long)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				long leftValue = (short)left.rf();
				long rightValue = (long)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((long)(short)value.rf());
			}
		}
		/// <summary>
		/// Int with short. It swaps the operands for ShortIntOps, negating Subtract and Compare to
		/// restore left-before-right order.
		/// </summary>
		private sealed class IntShortOps : AsP.ShortIntOps {
			public static new AsP.IntShortOps Instance = new AsP.IntShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(int)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting an int toward the short column leaves the int as it is.
				return value;
			}
		}
		/// <summary>
		/// Int with long. The int widens to long, so the sum of int.MaxValue and long 1 is
		/// 2147483648.
		/// </summary>
		private class IntLongOps : AsP.TypeOperations {
			public static AsP.IntLongOps Instance = new AsP.IntLongOps();
			private long Difference(Asc left, Asc right) {
				return (int)left.rf() - (long)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (int)left.rf() + (long)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				long leftValue = (int)left.rf();
				long rightValue = (long)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((long)(int)value.rf());
			}
		}
		/// <summary>
		/// Long with short, the swapped and negated mirror of ShortLongOps.
		/// </summary>
		private sealed class LongShortOps : AsP.ShortLongOps {
			public static new AsP.LongShortOps Instance = new AsP.LongShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(long)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Long with int, the swapped and negated mirror of IntLongOps.
		/// </summary>
		private sealed class LongIntOps : AsP.IntLongOps {
			public static new AsP.LongIntOps Instance = new AsP.LongIntOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(long)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Long with long. Compare clamps to -1, 0 or 1 rather than returning a difference that
		/// could exceed the int range.
		/// </summary>
		private sealed class LongLongOps : AsP.TypeOperations {
			public static AsP.LongLongOps Instance = new AsP.LongLongOps();
			private long Difference(Asc left, Asc right) {
				return (long)left.rf() - (long)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (long)left.rf() + (long)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				long leftValue = (long)left.rf();
				long rightValue = (long)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with short, mirroring ShortFloatOps. Float 2.5 minus short 1 is -(1 - 2.5) = 1.5.
		/// </summary>
		private sealed class FloatShortOps : AsP.ShortFloatOps {
			public static new AsP.FloatShortOps Instance = new AsP.FloatShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(float)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with int, the swapped and negated mirror of IntFloatOps.
		/// </summary>
		private sealed class FloatIntOps : AsP.IntFloatOps {
			public static new AsP.FloatIntOps Instance = new AsP.FloatIntOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(float)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with short, the swapped and negated mirror of ShortDoubleOps.
		/// </summary>
		private sealed class DoubleShortOps : AsP.ShortDoubleOps {
			public static new AsP.DoubleShortOps Instance = new AsP.DoubleShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with int, the swapped and negated mirror of IntDoubleOps.
		/// </summary>
		private sealed class DoubleIntOps : AsP.IntDoubleOps {
			public static new AsP.DoubleIntOps Instance = new AsP.DoubleIntOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with long, mirroring LongFloatOps with the same float precision on the long side.
		/// </summary>
		private sealed class FloatLongOps : AsP.LongFloatOps {
			public static new AsP.FloatLongOps Instance = new AsP.FloatLongOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(float)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with long, mirroring LongDoubleOps.
		/// </summary>
		private sealed class DoubleLongOps : AsP.LongDoubleOps {
			public static new AsP.DoubleLongOps Instance = new AsP.DoubleLongOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with float. NaN makes both the == and &gt; tests false, so any comparison
		/// involving NaN returns -1.
		/// </summary>
		private sealed class FloatFloatOps : AsP.TypeOperations {
			public static AsP.FloatFloatOps Instance = new AsP.FloatFloatOps();
			private float Difference(Asc left, Asc right) {
				return (float)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (float)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (float)left.rf();
				float rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with float. The float widens exactly to double, so sums and differences come out
		/// as double.
		/// </summary>
		private class DoubleFloatOps : AsP.TypeOperations {
			public static AsP.DoubleFloatOps Instance = new AsP.DoubleFloatOps();
			private double Difference(Asc left, Asc right) {
				return (double)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (double)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (double)left.rf();
				double rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with double, the mirror of DoubleFloatOps. Its conversion widens the float toward
		/// the double column.
		/// </summary>
		private sealed class FloatDoubleOps : AsP.DoubleFloatOps {
			public static new AsP.FloatDoubleOps Instance = new AsP.FloatDoubleOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)(float)value.rf());
			}
		}
		/// <summary>
		/// Double with double. As with floats, a NaN on either side makes Compare return -1.
		/// </summary>
		private sealed class DoubleDoubleOps : AsP.TypeOperations {
			public static AsP.DoubleDoubleOps Instance = new AsP.DoubleDoubleOps();
			private double Difference(Asc left, Asc right) {
				return (double)left.rf() - (double)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (double)left.rf() + (double)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (double)left.rf();
				double rightValue = (double)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Decimal with decimal. Sums or differences beyond decimal's range throw
		/// OverflowException, which Pd wraps and k passes on.
		/// </summary>
		private class DecimalDecimalOps : AsP.TypeOperations {
			public static AsP.DecimalDecimalOps Instance = new AsP.DecimalDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + (decimal)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - (decimal)right.rf();
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = (decimal)right.rf();
				// decimal.CompareTo ignores scale, so 1.0m and 1.00m compare as 0.
				return leftValue.CompareTo(rightValue);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Decimal with long. The long converts exactly to decimal before each operation.
		/// </summary>
		private class DecimalLongOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalLongOps Instance = new AsP.DecimalLongOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((long)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((long)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((long)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Long with decimal, mirroring DecimalLongOps. Conversion toward the decimal column is
		/// exact.
		/// </summary>
		private sealed class LongDecimalOps : AsP.DecimalLongOps {
			public static new AsP.LongDecimalOps Instance = new AsP.LongDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(new decimal((long)value.rf()));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Decimal with short. The short is widened through int into a decimal.
		/// </summary>
		private class DecimalShortOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalShortOps Instance = new AsP.DecimalShortOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((int)(short)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((int)(short)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((int)(short)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Decimal with int. The int converts exactly to decimal.
		/// </summary>
		private class DecimalIntOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalIntOps Instance = new AsP.DecimalIntOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((int)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((int)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((int)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Short with decimal, the swapped and negated mirror of DecimalShortOps.
		/// </summary>
		private sealed class ShortDecimalOps : AsP.DecimalShortOps {
			public static new AsP.ShortDecimalOps Instance = new AsP.ShortDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(new decimal((int)(short)value.rf()));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Int with decimal, the swapped and negated mirror of DecimalIntOps.
		/// </summary>
		private sealed class IntDecimalOps : AsP.DecimalIntOps {
			public static new AsP.IntDecimalOps Instance = new AsP.IntDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(new decimal((int)value.rf()));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Decimal with float. new decimal(float) throws OverflowException for NaN, infinities and
		/// values outside decimal's range.
		/// </summary>
		private class DecimalFloatOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalFloatOps Instance = new AsP.DecimalFloatOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((float)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((float)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((float)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Float with decimal. Conversion toward the decimal column can throw for NaN or
		/// out-of-range floats.
		/// </summary>
		private sealed class FloatDecimalOps : AsP.DecimalFloatOps {
			public static new AsP.FloatDecimalOps Instance = new AsP.FloatDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(new decimal((float)value.rf()));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Decimal with double. new decimal(double) throws OverflowException for NaN, infinities
		/// and values outside decimal's range.
		/// </summary>
		private class DecimalDoubleOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalDoubleOps Instance = new AsP.DecimalDoubleOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((double)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((double)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((double)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Double with decimal, the swapped and negated mirror of DecimalDoubleOps.
		/// </summary>
		private sealed class DoubleDecimalOps : AsP.DecimalDoubleOps {
			public static new AsP.DoubleDecimalOps Instance = new AsP.DoubleDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(new decimal((double)value.rf()));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Decimal with string. The string is parsed as a decimal under the current culture before
		/// each operation.
		/// </summary>
		private class DecimalStringOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalStringOps Instance = new AsP.DecimalStringOps();
			/// <summary>
			/// Passes the parsed decimal back through Kl. A failure message carries only the
			/// parser's own message, not the text.
			/// </summary>
			protected decimal ParseDecimal(Asc value) {
				try {
					decimal number = decimal.Parse(value.rf().ToString());
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Parsing error " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + ParseDecimal(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - ParseDecimal(right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = ParseDecimal(right);
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// String with decimal. It mirrors DecimalStringOps, and conversion toward the decimal
		/// column parses the text.
		/// </summary>
		private sealed class StringDecimalOps : AsP.DecimalStringOps {
			public static new AsP.StringDecimalOps Instance = new AsP.StringDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseDecimal(value));
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Decimal with bool. The decimal is compared with 1 or 0 directly, so 0.5 against true
		/// gives -1 and 2 against true gives 1.
		/// </summary>
		private class DecimalBoolOps : AsP.NoArithmeticOperations {
			public static AsP.DecimalBoolOps Instance = new AsP.DecimalBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = (bool)right.rf() ? new decimal(1) : new decimal(0);
				return leftValue.CompareTo(rightValue);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// 1.00m compares equal to 1 and converts to true. 2m converts to false.
				bool isTrue = decimal.Compare((decimal)value.rf(), new decimal(1)) == 0;
				return new Asn(isTrue);
			}
		}
		/// <summary>
		/// Bool with decimal, the negated mirror of DecimalBoolOps.
		/// </summary>
		private sealed class BoolDecimalOps : AsP.DecimalBoolOps {
			public static new AsP.BoolDecimalOps Instance = new AsP.BoolDecimalOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Byte with byte. Sum and difference come out as int, and Compare returns the raw
		/// difference, between -255 and 255.
		/// </summary>
		private sealed class ByteByteOps : AsP.TypeOperations {
			public static AsP.ByteByteOps Instance = new AsP.ByteByteOps();
			private int Difference(Asc left, Asc right) {
				return (byte)left.rf() - (byte)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (byte)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Byte with short. Compare returns the raw int difference, so byte 5 against short 300
		/// gives -295.
		/// </summary>
		private class ByteShortOps : AsP.TypeOperations {
			public static AsP.ByteShortOps Instance = new AsP.ByteShortOps();
			private int Difference(Asc left, Asc right) {
				return (byte)left.rf() - (short)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (short)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return this.Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return this.Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the short column widens the byte.
				return new Asn((short)(byte)value.rf());
			}
		}
		/// <summary>
		/// Byte with int. Arithmetic is done in int, and Compare clamps to -1, 0 or 1.
		/// </summary>
		private class ByteIntOps : AsP.TypeOperations {
			public static AsP.ByteIntOps Instance = new AsP.ByteIntOps();
			private int Difference(Asc left, Asc right) {
				return (byte)left.rf() - (int)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (int)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (byte)left.rf();
				int rightValue = (int)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((int)(byte)value.rf());
			}
		}
		/// <summary>
		/// Byte with long. The byte widens to long for every operation.
		/// </summary>
		private class ByteLongOps : AsP.TypeOperations {
			public static AsP.ByteLongOps Instance = new AsP.ByteLongOps();
			private long Difference(Asc left, Asc right) {
				return (byte)left.rf() - (long)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (long)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				long leftValue = (byte)left.rf();
				long rightValue = (long)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((long)(byte)value.rf());
			}
		}
		/// <summary>
		/// Byte with float. Every byte is exact as a float.
		/// </summary>
		private class ByteFloatOps : AsP.TypeOperations {
			public static AsP.ByteFloatOps Instance = new AsP.ByteFloatOps();
			private float Difference(Asc left, Asc right) {
				return (byte)left.rf() - (float)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (float)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				float leftValue = (byte)left.rf();
				float rightValue = (float)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((float)(byte)value.rf());
			}
		}
		/// <summary>
		/// Byte with double. Every byte is exact as a double.
		/// </summary>
		private class ByteDoubleOps : AsP.TypeOperations {
			public static AsP.ByteDoubleOps Instance = new AsP.ByteDoubleOps();
			private double Difference(Asc left, Asc right) {
				return (byte)left.rf() - (double)right.rf();
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return (byte)left.rf() + (double)right.rf();
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return this.Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				double leftValue = (byte)left.rf();
				double rightValue = (double)right.rf();
				return leftValue == rightValue ? 0 : leftValue > rightValue ? 1 : -1;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn((double)(byte)value.rf());
			}
		}
		/// <summary>
		/// Short with byte. It swaps the operands for ByteShortOps and negates, so short 300
		/// against byte 5 gives 295.
		/// </summary>
		private sealed class ShortByteOps : AsP.ByteShortOps {
			public static new AsP.ShortByteOps Instance = new AsP.ShortByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(int)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Int with byte, the swapped and negated mirror of ByteIntOps.
		/// </summary>
		private sealed class IntByteOps : AsP.ByteIntOps {
			public static new AsP.IntByteOps Instance = new AsP.IntByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(int)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Long with byte, the swapped and negated mirror of ByteLongOps.
		/// </summary>
		private sealed class LongByteOps : AsP.ByteLongOps {
			public static new AsP.LongByteOps Instance = new AsP.LongByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(long)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Float with byte, the swapped and negated mirror of ByteFloatOps.
		/// </summary>
		private sealed class FloatByteOps : AsP.ByteFloatOps {
			public static new AsP.FloatByteOps Instance = new AsP.FloatByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(float)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Double with byte, the swapped and negated mirror of ByteDoubleOps.
		/// </summary>
		private sealed class DoubleByteOps : AsP.ByteDoubleOps {
			public static new AsP.DoubleByteOps Instance = new AsP.DoubleByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(double)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Decimal with byte. The byte is widened through int into a decimal.
		/// </summary>
		private class DecimalByteOps : AsP.DecimalDecimalOps {
			public static new AsP.DecimalByteOps Instance = new AsP.DecimalByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() + new decimal((int)(byte)right.rf());
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return (decimal)left.rf() - new decimal((int)(byte)right.rf());
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				decimal leftValue = (decimal)left.rf();
				decimal rightValue = new decimal((int)(byte)right.rf());
				return leftValue.CompareTo(rightValue);
			}
		}
		/// <summary>
		/// Byte with decimal, mirroring DecimalByteOps. Conversion toward the decimal column is
		/// exact.
		/// </summary>
		private sealed class ByteDecimalOps : AsP.DecimalByteOps {
			public static new AsP.ByteDecimalOps Instance = new AsP.ByteDecimalOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(decimal)base.Subtract(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				decimal number = new decimal((int)(byte)value.rf());
				return new Asn(number);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
		}
		/// <summary>
		/// Byte with string. The string is parsed as a byte, and Compare returns the raw
		/// difference.
		/// </summary>
		private class ByteStringOps : AsP.TypeOperations {
			public static AsP.ByteStringOps Instance = new AsP.ByteStringOps();
			private int Difference(Asc left, Asc right) {
				return (byte)left.rf() - ParseByte(right);
			}
			protected byte ParseByte(Asc value) {
				try {
					// NumberStyles.Integer allows surrounding whitespace and a sign. Values
					// outside 0 through 255, such as "-1" or "256", throw OverflowException.
					byte number = byte.Parse(value.rf().ToString(), System.Globalization.NumberStyles.Integer);
					value.Kl(number);
					return number;
				} catch (System.Exception ex) {
					throw new System.Exception("Parsing error " + ex.Message);
				}
			}
			public override object Add(Asc left, Asc right, AQu context) {
				// Byte plus parsed byte is computed as int, so byte 200 plus "100" is 300.
				return (byte)left.rf() + ParseByte(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return Difference(left, right);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// String with byte. It mirrors ByteStringOps, and conversion toward the byte column parses
		/// the text.
		/// </summary>
		private sealed class StringByteOps : AsP.ByteStringOps {
			public static new AsP.StringByteOps Instance = new AsP.StringByteOps();
			public override object Add(Asc left, Asc right, AQu context) {
				return base.Add(right, left, context);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return -(int)base.Subtract(right, left, context);
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(ParseByte(value));
			}
		}
		/// <summary>
		/// Byte with bool. A nonzero byte counts as 1.
		/// </summary>
		private class ByteBoolOps : AsP.NoArithmeticOperations {
			public static AsP.ByteBoolOps Instance = new AsP.ByteBoolOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				int leftValue = (byte)left.rf() == 0 ? 0 : 1;
				int rightValue = (bool)right.rf() ? 1 : 0;
				return leftValue - rightValue;
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Unlike the other numeric pairs, any nonzero byte converts to true, so byte 2
				// becomes true.
				return new Asn(!((byte)value.rf() == 0));
			}
		}
		/// <summary>
		/// Bool with byte, the negated mirror of ByteBoolOps.
		/// </summary>
		private sealed class BoolByteOps : AsP.ByteBoolOps {
			public static new AsP.BoolByteOps Instance = new AsP.BoolByteOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Binary with binary. Subtract returns the comparison result.
		/// </summary>
		private sealed class BinaryBinaryOps : AsP.DefaultOperations {
			public static new AsP.BinaryBinaryOps Instance = new AsP.BinaryBinaryOps();
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			/// <summary>
			/// A shorter array orders before a longer one by the length difference. Equal lengths
			/// use the first differing byte, so {1,2} against {1,5,0} gives -1 and {1,2} against
			/// {1,5} gives -3.
			/// </summary>
			public override int Compare(Asc left, Asc right, AQu context) {
				byte[] leftBytes = (byte[])left.rf();
				byte[] rightBytes = (byte[])right.rf();
				int leftLength = leftBytes.Length;
				int rightLength = rightBytes.Length;
				int result;
				if (leftLength != rightLength) {
					result = leftLength - rightLength;
				} else {
					int difference = 0;
					int index = 0;
					while (difference == 0 && index < leftLength) {
						difference = leftBytes[index] - rightBytes[index];
						index++;
					}
					result = difference;
				}
				return result;
			}
			/// <summary>
			/// Converts the bytes into an int using the multiply-by-31 fold starting from 1. {1,2}
			/// gives 31*1+1 = 32, then 31*32+2 = 994. The result is an int rather than a byte
			/// array.
			/// </summary>
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				byte[] bytes = (byte[])value.rf();
				int hash = 1;
				foreach (byte item in bytes) {
					hash = 31 * hash + item;
				}
				return new Asn(hash);
			}
		}
		/// <summary>
		/// Time with time. The ordering comes from EI.sy, and Add returns null, which k wraps as a
		/// null value.
		/// </summary>
		private sealed class TimeTimeOps : AsP.TypeOperations {
			public static AsP.TimeTimeOps Instance = new AsP.TimeTimeOps();
			private int CompareTimes(rfo230H.EI left, rfo230H.EI right) {
				return left.sy(right);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				rfo230H.EI leftTime = (rfo230H.EI)left.rf();
				rfo230H.EI rightTime = (rfo230H.EI)right.rf();
				return CompareTimes(leftTime, rightTime);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Time with string. The string is parsed into an EI before comparing, and that EI is
		/// passed back through Kl.
		/// </summary>
		private class TimeStringOps : AsP.TypeOperations {
			public static AsP.TimeStringOps Instance = new AsP.TimeStringOps();
			/// <summary>
			/// Parses with sqlType 17 through context.Uy(true).M. The result may be an EI or an oc,
			/// and an oc is reduced to an EI by ToTime.
			/// </summary>
			protected rfo230H.EI ParseTime(Asc value, AQu context) {
				string text = System.Convert.ToString(value.rf());
				object parsed = context.Uy(true).M(text, 17, 0);
				rfo230H.EI result;
				if (parsed is rfo230H.EI) {
					rfo230H.EI time = (rfo230H.EI)parsed;
					if (time == null) {
						throw new System.Exception("Wrong time literal.");
					}
					result = time;
				} else {
					// A null parse result fails the type test above, so it arrives here, and the
					// cast yields null. That raises the same wrong-literal exception.
					oc date = (oc)parsed;
					if (date == null) {
						throw new System.Exception("Wrong time literal.");
					}
					result = AsP.ToTime(date);
				}
				return result;
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				rfo230H.EI leftTime = (rfo230H.EI)left.rf();
				rfo230H.EI rightTime = ParseTime(right, context);
				right.Kl(rightTime);
				return leftTime.sy(rightTime);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// String with time. It parses the left string and passes the EI back to it through Kl.
		/// </summary>
		private sealed class StringTimeOps : AsP.TimeStringOps {
			public static new AsP.StringTimeOps Instance = new AsP.StringTimeOps();
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				rfo230H.EI leftTime = ParseTime(left, context);
				rfo230H.EI rightTime = (rfo230H.EI)right.rf();
				left.Kl(leftTime);
				return leftTime.sy(rightTime);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the time column parses the text and wraps the EI with the
				// arguments 17 and false.
				return new Asn(ParseTime(value, context), 17, false);
			}
		}
		/// <summary>
		/// Time with date. The date side is reduced to an EI with ToTime, so only the components
		/// ToTime reads take part.
		/// </summary>
		private class TimeDateOps : AsP.TypeOperations {
			public static AsP.TimeDateOps Instance = new AsP.TimeDateOps();
			protected rfo230H.EI ToTimeValue(Asc value) {
				oc date = (oc)value.rf();
				return AsP.ToTime(date);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				rfo230H.EI leftTime = (rfo230H.EI)left.rf();
				rfo230H.EI rightTime = this.ToTimeValue(right);
				// Passes the converted EI back to the date operand before comparing.
				right.Kl(rightTime);
				return leftTime.sy(rightTime);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Date with time, the mirror of TimeDateOps. Conversion toward the time column wraps the
		/// EI from ToTime.
		/// </summary>
		private sealed class DateTimeOps : AsP.TimeDateOps {
			public static new AsP.DateTimeOps Instance = new AsP.DateTimeOps();
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				rfo230H.EI leftTime = this.ToTimeValue(left);
				rfo230H.EI rightTime = (rfo230H.EI)right.rf();
				left.Kl(leftTime);
				return leftTime.sy(rightTime);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return new Asn(this.ToTimeValue(value), 17, false);
			}
		}
		/// <summary>
		/// Uuid with uuid. The ordering comes from Guid.CompareTo, and ConvertValue is the
		/// inherited fallback that returns the value unchanged.
		/// </summary>
		private class UuidUuidOps : AsP.DefaultOperations {
			public static new AsP.UuidUuidOps Instance = new AsP.UuidUuidOps();
			/// <summary>
			/// Casts the stored object to string and parses it with context.Uy(true).Qi.
			/// </summary>
			protected System.Guid ParseGuid(Asc value, AQu context) {
				string text = (string)value.rf();
				return context.Uy(true).Qi(text);
			}
			public override object Subtract(Asc left, Asc right, AQu context) {
				return Compare(left, right, context);
			}
			public override object Add(Asc left, Asc right, AQu context) {
				return null;
			}
			public override int Compare(Asc left, Asc right, AQu context) {
				System.Guid leftGuid = (System.Guid)left.rf();
				System.Guid rightGuid = (System.Guid)right.rf();
				return leftGuid.CompareTo(rightGuid);
			}
		}
		/// <summary>
		/// String with uuid. It parses the left string into a Guid and passes the Guid back through
		/// Kl.
		/// </summary>
		private class StringUuidOps : AsP.UuidUuidOps {
			public static new AsP.StringUuidOps Instance = new AsP.StringUuidOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				System.Guid leftGuid = ParseGuid(left, context);
				System.Guid rightGuid = (System.Guid)right.rf();
				left.Kl(leftGuid);
				return leftGuid.CompareTo(rightGuid);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				// Converting toward the uuid column parses the text and wraps the Guid with the
				// arguments 9 and false.
				return new Asn(ParseGuid(value, context), 9, false);
			}
		}
		/// <summary>
		/// Uuid with string. It swaps the operands so StringUuidOps parses the string, then negates
		/// the result.
		/// </summary>
		private sealed class UuidStringOps : AsP.StringUuidOps {
			public static new AsP.UuidStringOps Instance = new AsP.UuidStringOps();
			public override int Compare(Asc left, Asc right, AQu context) {
				return -base.Compare(right, left, context);
			}
			public override Asc ConvertValue(Asc value, int sqlType, AQu context) {
				return value;
			}
		}
		/// <summary>
		/// Fixed set of type codes. Each instance receives the next index in declaration order, so
		/// chj is 0 and Q is 13. TypeOf, TypeName and the table all depend on that order.
		/// </summary>
		public sealed class cw : System.IComparable<AsP.cw> {
			/// <summary>
			/// Declared before the instances, so it starts at 0 when they are created in textual
			/// order.
			/// </summary>
			private static int nextIndex = 0;
			public static AsP.cw chj = new AsP.cw();
			public static AsP.cw l = new AsP.cw();
			public static AsP.cw o = new AsP.cw();
			public static AsP.cw d = new AsP.cw();
			public static AsP.cw C = new AsP.cw();
			public static AsP.cw k = new AsP.cw();
			public static AsP.cw i = new AsP.cw();
			public static AsP.cw S = new AsP.cw();
			public static AsP.cw h = new AsP.cw();
			public static AsP.cw X = new AsP.cw();
			public static AsP.cw p = new AsP.cw();
			public static AsP.cw a = new AsP.cw();
			public static AsP.cw chk = new AsP.cw();
			public static AsP.cw Q = new AsP.cw();
			private int index = 0;
			private cw() {
				index = nextIndex++;
			}
			public int t() {
				int result = index;
				return result;
			}
			/// <summary>
			/// Orders codes by index difference, so chj against Q gives 0 - 13 = -13.
			/// </summary>
			public int CompareTo(AsP.cw other) {
				int result = index - other.index;
				return result;
			}
		}
		/// <summary>
		/// Shared default values returned by D. The static constructor runs once, and every caller
		/// receives the same instances.
		/// </summary>
		private sealed class DefaultValues {
			public static Asc ByteValue;
			public static Asc ShortValue;
			public static Asc IntValue;
			public static Asc LongValue;
			public static Asc FloatValue;
			public static Asc DoubleValue;
			public static Asc StringValue;
			public static Asc BoolValue;
			public static Asc DateValue;
			public static Asc DecimalValue;
			public static Asc BinaryValue;
			public static Asc TimeValue;
			public static Asc NullValue;
			static DefaultValues() {
				ByteValue = new Asn((byte)0);
				ShortValue = new Asn((short)0);
				IntValue = new Asn(0);
				LongValue = new Asn(0L);
				FloatValue = new Asn(0f);
				DoubleValue = new Asn(0d);
				StringValue = new Asn("");
				BoolValue = new Asn(true);
				// The date default is taken from DateTime.Now when this class first initializes.
				// It keeps that moment afterwards instead of reading the clock on each call.
				DateValue = new Asn(new oc(System.DateTime.Now));
				DecimalValue = new Asn(new decimal(0));
				// The binary default is a one-element array holding a zero byte, not an empty
				// array.
				byte[] bytes = new byte[1];
				BinaryValue = new Asn(bytes);
				TimeValue = new Asn(rfo230H.EI.w(0, 0, 0, 0));
				NullValue = new Asn((object)null);
			}
		}
	}
}
