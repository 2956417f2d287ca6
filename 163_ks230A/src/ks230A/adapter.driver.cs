/*
 * Holds one dynamically typed value with a tag taken from its runtime type, and compares, adds,
 * subtracts, divides and converts such values. Each binary operation looks up a handler in a 14 by
 * 14 static table, indexed by the left operand's tag as row and the right operand's tag as column,
 * so the uV ordinals must line up with the table's order. Handlers that parse a string operand
 * hand the parsed value back to that operand through IO. Null operands are settled before any
 * handler runs. Exceptions from comparison and conversion are rethrown with readable type names.
 */
namespace ks230A {
	/// <summary>
	/// Base for tagged values. Only Assign writes the tag and the data, and it always writes them
	/// together. Subclasses must supply wS, which the date handlers pass as the type code when
	/// parsing the string on the other side.
	/// </summary>
	internal abstract class XMX : XMP {
		/// <summary>
		/// Tag of the current data, chosen by TypeOf. Its ordinal is what wu returns and what
		/// indexes the operations table. Null data and unrecognized types both get uV.R, whose row
		/// and column hold only generic handlers.
		/// </summary>
		private XMX.uV typeTag;
		/// <summary>
		/// Shared dispatch table built once in the static constructor and read as
		/// operations[leftTag][rightTag]. Every handler in it is a stateless singleton, so no
		/// handler is allocated per call.
		/// </summary>
		private static Operation[][] operations;
		/// <summary>
		/// Read only by the date handlers, which pass a date operand's wS() as the type code when
		/// parsing the string operand opposite it.
		/// </summary>
		public abstract int wS();
		/// <summary>
		/// Raw boxed value. Null here makes wc return true, and every entry point checks that
		/// before a handler unboxes the value.
		/// </summary>
		private object data = null;

		/// <summary>
		/// The value is normalized before Assign, so a System.DateTime is never stored as is: it is
		/// wrapped in a new uS. A uS may also be rebuilt as a time value when preferTime is set.
		/// </summary>
		protected XMX(object value, bool preferTime) {
			value = changeType(value, preferTime);
			this.Assign(value);
		}

		/// <summary>
		/// Only two kinds of input are rewritten; everything else, including null, passes through
		/// unchanged. A uS is returned as the same object unless preferTime is true and its ep()
		/// returns 2, in which case ToTime rebuilds its components as a yr.
		/// </summary>
		private static object changeType(object value, bool preferTime) {
			if ( value is uS ) {
				uS date = (uS) value;
				if ( preferTime && date.ep() == 2 ) {
					return ToTime(date);
				}
				return date;
			}
			// After wrapping, TypeOf sees a uS and tags it uV.t, which TypeName reports as "date".
			// Left raw, a DateTime would fall through to uV.R.
			if ( value is System.DateTime ) {
				return new uS((System.DateTime) value);
			}
			return value;
		}

		/// <summary>
		/// Builds a yr from four components read from the uS. The time handlers also call this, so
		/// a stored or parsed uS can be compared with a yr.
		/// </summary>
		private static yr ToTime(uS date) {
			yr time = yr.A(date.eM(), date.ex(), date.eC(), date.ea());
			return time;
		}

		/// <summary>
		/// Produces the readable type name used in error messages. The tag is tested against each
		/// uV ordinal in turn.
		/// </summary>
		private static string TypeName(XMP value) {
			int tag = value.wu();
			if ( tag == uV.chk.a() ) {
				return "byte";
			} else if ( tag == uV.chl.a() ) {
				return "short";
			} else if ( tag == uV.D.a() ) {
				return "integer";
			} else if ( tag == uV.e.a() ) {
				return "long";
			} else if ( tag == uV.u.a() ) {
				return "float";
			} else if ( tag == uV.C.a() ) {
				return "double";
			} else if ( tag == uV.S.a() ) {
				return "string";
			} else if ( tag == uV.p.a() ) {
				return "boolean";
			} else if ( tag == uV.t.a() ) {
				return "date";
			} else if ( tag == uV.M.a() ) {
				return "decimal";
			} else if ( tag == uV.chm.a() ) {
				return "binary";
			} else if ( tag == uV.h.a() ) {
				return "time";
			} else if ( tag == uV.B.a() ) {
				return "uuid";
			}
			// A tag with no name in the chain above, which here means uV.R, falls back to the
			// runtime type name of the stored object.
			return value.wL().GetType().ToString();
		}

		/// <summary>
		/// Sole writer of both fields, which keeps typeTag consistent with data. Every handler
		/// depends on that pairing, because it unboxes wL() with an exact cast picked for its table
		/// cell.
		/// </summary>
		private void Assign(object value) {
			this.typeTag = TypeOf(value);
			data = value;
		}

		/// <summary>
		/// Returns the tag ordinal, 0 to 13, which is the row or column index into operations.
		/// </summary>
		public int wu() {
			return this.typeTag.a();
		}

		/// <summary>
		/// Virtual, so a subclass may return another object. Handlers still cast whatever comes
		/// back according to wu(), so an override must keep matching the tag.
		/// </summary>
		public virtual object wL() {
			object result = this.data;
			return result;
		}

		/// <summary>
		/// Reassigns through Assign without changeType. A System.DateTime passed here is therefore
		/// not wrapped and ends up tagged uV.R, unlike one passed to the constructor.
		/// </summary>
		public virtual void Ip(object value) {
			this.Assign(value);
		}

		/// <summary>
		/// Receives a value that a handler has just parsed from this operand's string, such as an
		/// int from "42" or a Guid. The base implementation ignores it, so the stored string and
		/// its tag stay as they were unless a subclass overrides this.
		/// </summary>
		public virtual void IO(object value) {
		}

		/// <summary>
		/// Folds 64 bits into 32 by XOR-ing the upper and lower halves. For 0x0000000100000002 the
		/// halves are 1 and 2, which gives 3.
		/// </summary>
		private static int FoldHash(long ticks) {
			return (int) (ticks >> 32) ^ (int) ticks;
		}

		/// <summary>
		/// Every null value hashes to -1. A uS is hashed through the long from its W(), the same
		/// quantity DateOperation compares, rather than through its own GetHashCode. Any other
		/// value uses its own hash.
		/// </summary>
		public override int GetHashCode() {
			return wc() ? -1 : data is uS ? FoldHash(((uS) data).W()) : data.GetHashCode();
		}

		/// <summary>
		/// Equality means a zero result from rO, so it follows every rule of that method. This
		/// includes day truncation of dates when options.fM() is true and the string comparer that
		/// options.fr() selects.
		/// </summary>
		public virtual bool q(XMP other, Xoe options) {
			bool result = rO(other, options) == 0;
			return result;
		}

		public virtual bool wc() {
			bool result = this.data == null;
			return result;
		}

		/// <summary>
		/// Three-way comparison. The table handler is chosen with this value's tag as the row and
		/// other's tag as the column.
		/// </summary>
		public virtual int rO(XMP other, Xoe options) {
			try {
				// Nulls sort first. Two nulls give 0. A non-null value against a null or missing
				// other gives int.MaxValue. A null value against a non-null other gives
				// -2147483647, the negation of int.MaxValue. The handler runs only when both sides
				// hold data.
				return other == null || other.wc() ? wc() ? 0 : int.MaxValue :
				wc() ? -2147483647 : operations[this.wu()][other.wu()].Compare(this, other, options);
			} catch (System.Exception error) {
				string thisType = TypeName(this);
				string otherType = TypeName(other);
				string message = "Cannot compare data type of " + otherType + " to " + thisType + " [" + error.Message + "]";
				throw new System.Exception(message, error);
			}
		}

		/// <summary>
		/// Matches exact boxed types in a fixed order. A type not listed, such as char or uint,
		/// gets uV.R just as null does, so it only ever reaches generic handlers.
		/// </summary>
		private static XMX.uV TypeOf(object value) {
			if ( value == null ) {
				return uV.R;
			} else if ( value is long ) {
				return uV.e;
			} else if ( value is int ) {
				return uV.D;
			} else if ( value is double ) {
				return uV.C;
			} else if ( value is float ) {
				return uV.u;
			} else if ( value is bool ) {
				return uV.p;
			} else if ( value is string ) {
				return uV.S;
			} else if ( value is uS ) {
				return uV.t;
			} else if ( value is short ) {
				return uV.chl;
			} else if ( value is byte ) {
				return uV.chk;
			} else if ( value is decimal ) {
				return uV.M;
			} else if ( value is byte[] ) {
				return uV.chm;
			} else if ( value is yr ) {
				return uV.h;
			} else if ( value is System.Guid ) {
				return uV.B;
			}
			return uV.R;
		}

		/// <summary>
		/// Addition. If either side is null the result is a new XMl holding null. Otherwise the
		/// [left][right] handler decides both the sum and its runtime type: byte plus byte gives an
		/// int, and string plus string concatenates.
		/// </summary>
		public static XMP X(XMP left, XMP right, Xoe options) {
			// Generic handlers return null from Add, so unsupported pairs also produce an XMl
			// holding null. Boolean-numeric pairs throw, and nothing here catches it.
			XMP result = left.wc() || right.wc() ? new XMl((object) null) :
				new XMl(operations[left.wu()][right.wu()].Add(left, right, options));
			return result;
		}

		/// <summary>
		/// Subtraction follows the same pattern as X. The date, time, binary and guid handlers
		/// return their comparison result here instead of a difference, so k then yields an int.
		/// </summary>
		public static XMP k(XMP left, XMP right, Xoe options) {
			XMP result = left.wc() || right.wc() ? new XMl((object) null) :
				new XMl(operations[left.wu()][right.wu()].Subtract(left, right, options));
			return result;
		}

		/// <summary>
		/// Divides a numeric value by a long. A missing value, a null value, a zero divisor and any
		/// non-numeric type all return XMb.q without dividing. Int 7 over 2 gives the double 3.5,
		/// and decimal 7 over 2 gives 3.5m.
		/// </summary>
		public static XMP n(XMP value, long divisor) {
			if ( value == null || value.wc() || divisor == 0L ) {
				return XMb.q;
			}
			object number = value.wL();
			// Each boxed type is unboxed with its exact type first, because a boxed short cannot
			// be unboxed as an int. The result is then widened to double.
			if ( number is float ) {
				return new XMl((object) ((double) (float) number / (double) divisor));
			} else if ( number is double ) {
				return new XMl((object) ((double) number / divisor));
			} else if ( number is short ) {
				return new XMl((object) ((double) (short) number / (double) divisor));
			} else if ( number is int ) {
				return new XMl((object) ((double) (int) number / (double) divisor));
			} else if ( number is long ) {
				return new XMl((object) ((double) (long) number / (double) divisor));
			} else if ( number is byte ) {
				return new XMl((object) ((double) (byte) number / (double) divisor));
			} else if ( number is decimal ) {
				return new XMl((object) ((decimal) number / (decimal) divisor));
			}
			return XMb.q;
		}

		/// <summary>
		/// Maps a numeric type code to a shared default from DefaultValues; y reads only the tag of
		/// the result. Codes 7 and 21 share the decimal default, and codes 5, 6 and 17 share the
		/// date default. Any unlisted code gives the null default. The same stored instance is
		/// returned on every call.
		/// </summary>
		public static XMP W(int type, Xoe options) {
			XMP result;
			// Code 2 checks options.fu() first: when it returns true the time default is returned,
			// otherwise the switch gives the byte default.
			if ( type == 2 && options.fu() ) {
				return DefaultValues.TimeValue;
			}
			switch (type) {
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
					result = DefaultValues.BooleanValue;
					break;
				case 15:
					result = DefaultValues.FloatValue;
					break;
				case 8:
					result = DefaultValues.DoubleValue;
					break;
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
				default:
					result = DefaultValues.NullValue;
					break;
			}
			return result;
		}

		/// <summary>
		/// Converts value using the handler at [value's tag][targetType], and passes type through
		/// so that parsers can pick a literal format. A missing or null value is returned
		/// unchanged. Many handlers also return their input unchanged, so the result's type need
		/// not match targetType.
		/// </summary>
		public static XMP R(XMP value, int targetType, int type, Xoe options) {
			try {
				return value == null || value.wc() ? value : operations[value.wu()][targetType].Convert(value, type, options);
			} catch (System.Exception error) {
				// Only the source type is named here. The handler's exception is kept as the inner
				// exception.
				string message = "Cannot convert value of type " + TypeName(value) + " [" + error.Message + "]";
				throw new System.Exception(message, error);
			}
		}

		/// <summary>
		/// The target column comes from the type code: W is asked for that code's default, and its
		/// tag is read through wu. Conversion then goes through R with the original code. When the
		/// chosen default reports the string tag, a string source reaches StringOperation.Convert,
		/// which lowercases the text if options.fr() is true.
		/// </summary>
		public static XMP y(XMP value, int type, Xoe options) {
			XMP result = R(value, W(type, options).wu(), type, options);
			return result;
		}

		/// <summary>
		/// Rows and columns follow uV ordinal order: byte, short, integer, long, float, double,
		/// string, boolean, date, decimal, binary, time, uuid, unknown. Cell [string][date] holds
		/// StringDateOperation, which takes a string on the left and a date on the right. Each cell
		/// that holds none falls back to runtime-type comparison and identity conversion.
		/// </summary>
		static XMX() {
			// One GenericOperation instance fills every unsupported cell, including the whole
			// unknown row and column.
			Operation none = GenericOperation.Instance;
			operations = new Operation[][] {
				// byte
				new Operation[] {
					ByteOperation.Instance, ByteShortOperation.Instance, ByteIntOperation.Instance, ByteLongOperation.Instance, ByteFloatOperation.Instance, ByteDoubleOperation.Instance, ByteStringOperation.Instance, ByteBooleanOperation.Instance, none, ByteDecimalOperation.Instance, none, none, none, none
				},
				// short
				new Operation[] {
					ShortByteOperation.Instance, ShortOperation.Instance, ShortIntOperation.Instance, ShortLongOperation.Instance, ShortFloatOperation.Instance, ShortDoubleOperation.Instance, ShortStringOperation.Instance, ShortBooleanOperation.Instance, none, ShortDecimalOperation.Instance, none, none, none, none
				},
				// integer
				new Operation[] {
					IntByteOperation.Instance, IntShortOperation.Instance, IntOperation.Instance, IntLongOperation.Instance, IntFloatOperation.Instance, IntDoubleOperation.Instance, IntStringOperation.Instance, IntBooleanOperation.Instance, none, IntDecimalOperation.Instance, none, none, none, none
				},
				// long
				new Operation[] {
					LongByteOperation.Instance, LongShortOperation.Instance, LongIntOperation.Instance, LongOperation.Instance, LongFloatOperation.Instance, LongDoubleOperation.Instance, LongStringOperation.Instance, LongBooleanOperation.Instance, none, LongDecimalOperation.Instance, none, none, none, none
				},
				// float
				new Operation[] {
					FloatByteOperation.Instance, FloatShortOperation.Instance, FloatIntOperation.Instance, FloatLongOperation.Instance, FloatOperation.Instance, FloatDoubleOperation.Instance, FloatStringOperation.Instance, FloatBooleanOperation.Instance, none, FloatDecimalOperation.Instance, none, none, none, none
				},
				// double
				new Operation[] {
					DoubleByteOperation.Instance, DoubleShortOperation.Instance, DoubleIntOperation.Instance, DoubleLongOperation.Instance, DoubleFloatOperation.Instance, DoubleOperation.Instance, DoubleStringOperation.Instance, DoubleBooleanOperation.Instance, none, DoubleDecimalOperation.Instance, none, none, none, none
				},
				// string
				new Operation[] {
					StringByteOperation.Instance, StringShortOperation.Instance, StringIntOperation.Instance, StringLongOperation.Instance, StringFloatOperation.Instance, StringDoubleOperation.Instance, StringOperation.Instance, StringBooleanOperation.Instance, StringDateOperation.Instance, StringDecimalOperation.Instance, none, StringTimeOperation.Instance, StringGuidOperation.Instance, none
				},
				// boolean
				new Operation[] {
					BooleanByteOperation.Instance, BooleanShortOperation.Instance, BooleanIntOperation.Instance, BooleanLongOperation.Instance, BooleanFloatOperation.Instance, BooleanDoubleOperation.Instance, BooleanStringOperation.Instance, none, none, BooleanDecimalOperation.Instance, none, none, none, none
				},
				// date
				new Operation[] {
					none, none, none, none, none, none, DateStringOperation.Instance, none, DateOperation.Instance, none, none, DateTimeOperation.Instance, none, none
				},
				// decimal
				new Operation[] {
					DecimalByteOperation.Instance, DecimalShortOperation.Instance, DecimalIntOperation.Instance, DecimalLongOperation.Instance, DecimalFloatOperation.Instance, DecimalDoubleOperation.Instance, DecimalStringOperation.Instance, DecimalBooleanOperation.Instance, none, DecimalOperation.Instance, none, none, none, none
				},
				// binary
				new Operation[] {
					none, none, none, none, none, none, none, none, none, none, BinaryOperation.Instance, none, none, none
				},
				// time
				new Operation[] {
					none, none, none, none, none, none, TimeStringOperation.Instance, none, TimeDateOperation.Instance, none, none, TimeOperation.Instance, none, none
				},
				// uuid
				new Operation[] {
					none, none, none, none, none, none, GuidStringOperation.Instance, none, none, none, none, none, GuidOperation.Instance, none
				},
				// unknown
				new Operation[] {
					none, none, none, none, none, none, none, none, none, none, none, none, none, none
				},
			};
		}

		/// <summary>
		/// Contract for one ordered pair of types. Implementations unbox left.wL() and right.wL()
		/// with exact casts chosen for their cell, so they are only correct when reached through
		/// the table with matching tags; a boxed int meeting a short cast throws
		/// InvalidCastException. Convert turns a row-type value into the column type or returns it
		/// unchanged.
		/// </summary>
		private abstract class Operation {
			public abstract object Add(XMP left, XMP right, Xoe options);
			public abstract object Subtract(XMP left, XMP right, Xoe options);
			public abstract int Compare(XMP left, XMP right, Xoe options);
			public abstract XMP Convert(XMP value, int type, Xoe options);
		}

		/// <summary>
		/// Fallback for pairs without a dedicated handler. Add yields null, Subtract and Compare
		/// share one runtime-type comparison, and Convert returns its input.
		/// </summary>
		private class GenericOperation : Operation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return null;
			}

			/// <summary>
			/// Requires the two runtime types to be assignable in at least one direction, otherwise
			/// it throws. For a uS against a boxed int neither type is assignable to the other, so
			/// rO reports a cannot-compare error.
			/// </summary>
			private int CompareValues(XMP left, XMP right) {
				object first = left.wL();
				object second = right.wL();
				bool isLinked = first.GetType().IsAssignableFrom(second.GetType()) || second.GetType().IsAssignableFrom(first.GetType());
				if ( !isLinked ) {
					throw new System.Exception("Impossible to cast type of " + XMX.TypeName(left) + " to " + XMX.TypeName(right) + " for value '" + first.ToString() + "'");
				}
				// Related values that both implement IComparable use CompareTo, whose result may
				// be any int, not only -1, 0 or 1.
				if ( first is System.IComparable && second is System.IComparable ) {
					return ((System.IComparable) first).CompareTo(second);
				}
				// Last resort: objects with equal hash codes compare as 0 even if they differ.
				return first.GetHashCode() - second.GetHashCode();
			}

			/// <summary>
			/// Returns the comparison as a boxed int, so k on an unsupported pair yields an
			/// ordering value rather than a difference.
			/// </summary>
			public override object Subtract(XMP left, XMP right, Xoe options) {
				return CompareValues(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return CompareValues(left, right);
			}

			/// <summary>
			/// Identity conversion: R on an unsupported pair returns the same value with its
			/// original type.
			/// </summary>
			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static GenericOperation Instance = new GenericOperation();
		}

		/// <summary>
		/// Handles [date][date] and is the base of the string-date pairs. Those pairs share its
		/// parser and its comparison of the long from W().
		/// </summary>
		private class DateOperation : GenericOperation {
			/// <summary>
			/// The .NET tick count of one day, 24 × 60 × 60 × 10,000,000. CompareDates uses it to
			/// round values down to a whole-day multiple.
			/// </summary>
			private const long TicksPerDay = 864000000000L;

			/// <summary>
			/// Compares the long values from W() and returns exactly -1, 0 or 1. With
			/// truncateToDay, each value loses its remainder modulo TicksPerDay first. For example,
			/// 2,592,000,000,100 and 2,592,000,005,000 both become 2,592,000,000,000 and compare
			/// equal.
			/// </summary>
			protected int CompareDates(uS first, uS second, bool truncateToDay) {
				long firstTicks = first.W();
				long secondTicks = second.W();
				if ( truncateToDay ) {
					firstTicks -= firstTicks % TicksPerDay;
					secondTicks -= secondTicks % TicksPerDay;
				}
				return firstTicks == secondTicks ? 0 : firstTicks > secondTicks ? 1 : -1;
			}

			/// <summary>
			/// Date subtraction yields the -1, 0 or 1 comparison rather than a duration.
			/// </summary>
			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Compare(left, right, options);
			}

			/// <summary>
			/// Reads the operand as text and parses it through options.ex(true). When options.fM()
			/// is true, XE is used and type is ignored; otherwise X receives the type code. A null
			/// result throws, and rO or R then rewrap the error with type names.
			/// </summary>
			protected uS ParseDate(XMP value, int type, Xoe options) {
				string text = System.Convert.ToString(value.wL());
				// The result of X is cast to uS, so a parser that returns some other object type
				// throws InvalidCastException here.
				uS result = options.fM() ? options.ex(true).XE(text) : (uS) options.ex(true).X(text, type, 0);
				if ( result == null ) {
					throw new System.Exception("Wrong date/time/timestamp literal.");
				}
				return result;
			}

			/// <summary>
			/// Both sides already hold uS values. options.fM() switches on day truncation;
			/// ParseDate reads the same flag to choose its parser.
			/// </summary>
			public override int Compare(XMP left, XMP right, Xoe options) {
				return CompareDates((uS) left.wL(), (uS) right.wL(), options.fM());
			}

			public static new DateOperation Instance = new DateOperation();
		}

		/// <summary>
		/// String on the left, date on the right. The string is parsed with the date operand's wS()
		/// as the type code, and the result is handed back to the left operand through IO before
		/// comparing.
		/// </summary>
		private sealed class StringDateOperation : DateOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				uS first = ParseDate(left, right.wS(), options);
				uS second = (uS) right.wL();
				left.IO(first);
				return CompareDates(first, second, options.fM());
			}

			/// <summary>
			/// Conversion into the date column parses with the caller's type code and wraps the
			/// result in a new XMl. An unparsable string throws.
			/// </summary>
			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseDate(value, type, options));
			}

			public static new StringDateOperation Instance = new StringDateOperation();
		}

		/// <summary>
		/// Mirror of StringDateOperation: the right string is parsed with the left date's wS() and
		/// handed back to the right operand. Convert returns the date unchanged, so converting a
		/// date into the string column yields no text.
		/// </summary>
		private sealed class DateStringOperation : DateOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				uS first = (uS) left.wL();
				uS second = ParseDate(right, left.wS(), options);
				right.IO(second);
				return CompareDates(first, second, options.fM());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new DateStringOperation Instance = new DateStringOperation();
		}

		/// <summary>
		/// String pair. Add concatenates. Compare uses XwH.R when options.fr() is true and XwH.i
		/// otherwise.
		/// </summary>
		private sealed class StringOperation : GenericOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (string) left.wL() + (string) right.wL();
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return options.fr() ? XwH.R((string) left.wL(), (string) right.wL()) :
					XwH.i((string) left.wL(), (string) right.wL());
			}

			/// <summary>
			/// Reached only from [string][string]. The text is lowercased with the current culture
			/// when options.fr() is true, the same flag that picks the comparer.
			/// </summary>
			public override XMP Convert(XMP value, int type, Xoe options) {
				string text = System.Convert.ToString(value.wL());
				return new XMl((object) (options.fr() ? text.ToLower() : text));
			}

			public static new StringOperation Instance = new StringOperation();
		}

		/// <summary>
		/// Widens the short to float. Add and Subtract return a boxed float, so 3 + 0.5f gives
		/// 3.5f. Compare uses explicit == and &gt; tests, so NaN on either side falls through to
		/// -1. Convert widens a short for R when the target is the float column.
		/// </summary>
		private class ShortFloatOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (short) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (short) left.wL();
				float second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (float) (short) value.wL());
			}

			public static ShortFloatOperation Instance = new ShortFloatOperation();
		}

		/// <summary>
		/// Same shape as ShortFloatOperation for an int. Ints beyond 2^24 in magnitude round when
		/// widened: 16,777,217 becomes 16,777,216f and compares equal to it.
		/// </summary>
		private class IntFloatOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (int) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (int) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (int) left.wL();
				float second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (float) (int) value.wL());
			}

			public static IntFloatOperation Instance = new IntFloatOperation();
		}

		/// <summary>
		/// Widens the short to double. Every short is exact in double, so only the NaN case (result
		/// -1) is unusual.
		/// </summary>
		private class ShortDoubleOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (short) left.wL() - (double) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + (double) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (short) left.wL();
				double second = (double) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (double) (short) value.wL());
			}

			public static ShortDoubleOperation Instance = new ShortDoubleOperation();
		}

		/// <summary>
		/// Widens the int to double, which holds every int exactly. Add returns a boxed double, so
		/// 2 + 0.25 gives 2.25.
		/// </summary>
		private class IntDoubleOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (int) left.wL() - (double) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (int) left.wL() + (double) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (int) left.wL();
				double second = (double) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (double) (int) value.wL());
			}

			public static IntDoubleOperation Instance = new IntDoubleOperation();
		}

		/// <summary>
		/// Base for boolean-versus-numeric pairs. Add and Subtract throw a cannot-cast error that
		/// names both types and the left value. Subclasses supply only Compare and Convert.
		/// </summary>
		private abstract class BooleanMismatchOperation : Operation {
			private void ThrowCastError(XMP left, XMP right) {
				string leftType = XMX.TypeName(left);
				string rightType = XMX.TypeName(right);
				throw new System.Exception("Cannot cast data type of " + leftType + " to " + rightType + " for value '" + left.wL().ToString() + "'");
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				this.ThrowCastError(left, right);
				return null;
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				this.ThrowCastError(left, right);
				return null;
			}
		}

		/// <summary>
		/// Compares as 0 or 1. The short counts as 1 when nonzero and the bool as 1 when true, so
		/// the result is -1, 0 or 1; short 5 against true gives 0. Convert yields true only for a
		/// value exactly equal to 1, so 5 converts to false.
		/// </summary>
		private class ShortBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (short) left.wL() == 0 ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((short) value.wL() == 1));
			}

			public static ShortBooleanOperation Instance = new ShortBooleanOperation();
		}

		/// <summary>
		/// Same 0 or 1 comparison and exact-1 conversion as ShortBooleanOperation, applied to an
		/// int.
		/// </summary>
		private class IntBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (int) left.wL() == 0 ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((int) value.wL() == 1));
			}

			public static IntBooleanOperation Instance = new IntBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][short]. Compare swaps the operands into ShortBooleanOperation and
		/// negates the result, so true against short 0 gives -(0 - 1) = 1. Convert returns the bool
		/// unchanged, and arithmetic still throws through the inherited methods.
		/// </summary>
		private sealed class BooleanShortOperation : ShortBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanShortOperation Instance = new BooleanShortOperation();
		}

		/// <summary>
		/// Mirror for [boolean][int], using the same swap and negation as BooleanShortOperation.
		/// </summary>
		private sealed class BooleanIntOperation : IntBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanIntOperation Instance = new BooleanIntOperation();
		}

		/// <summary>
		/// Long variant of the 0 or 1 comparison; Convert is true only for exactly 1L.
		/// </summary>
		private class LongBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (long) left.wL() == 0L ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((long) value.wL() == 1L));
			}

			public static LongBooleanOperation Instance = new LongBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][long]; Convert leaves the bool as it is.
		/// </summary>
		private sealed class BooleanLongOperation : LongBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanLongOperation Instance = new BooleanLongOperation();
		}

		/// <summary>
		/// Float variant. Any value that is not equal to 0f counts as 1 in Compare, NaN included,
		/// while -0f equals 0f and counts as 0. Convert requires exactly 1f.
		/// </summary>
		private class FloatBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (float) left.wL() == 0f ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((float) value.wL() == 1f));
			}

			public static FloatBooleanOperation Instance = new FloatBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][float], negating the swapped comparison.
		/// </summary>
		private sealed class BooleanFloatOperation : FloatBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanFloatOperation Instance = new BooleanFloatOperation();
		}

		/// <summary>
		/// Double variant with the same rules: nonzero or NaN counts as 1, and only exactly 1d
		/// converts to true.
		/// </summary>
		private class DoubleBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (double) left.wL() == 0d ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((double) value.wL() == 1d));
			}

			public static DoubleBooleanOperation Instance = new DoubleBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][double], negating the swapped comparison.
		/// </summary>
		private sealed class BooleanDoubleOperation : DoubleBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanDoubleOperation Instance = new BooleanDoubleOperation();
		}

		/// <summary>
		/// String on the left, bool on the right. Compare parses the string, hands the parsed bool
		/// back through IO, and returns the difference of the two 0 or 1 values.
		/// </summary>
		private class StringBooleanOperation : BooleanMismatchOperation {
			/// <summary>
			/// Tests the text with XwH.l against three spellings for each outcome: "true", "t" and
			/// "1" give true, and "false", "f" and "0" give false. Any other text calls the
			/// inherited Subtract, which always throws the cannot-cast error, so unrecognized text
			/// never yields a value.
			/// </summary>
			private bool ParseBoolean(XMP left, XMP right, Xoe options) {
				string text = (string) left.wL();
				bool isTrue = XwH.l(text, "true") || XwH.l(text, "t") || XwH.l(text, "1");
				if ( !isTrue ) {
					bool isFalse = XwH.l(text, "false") || XwH.l(text, "f") || XwH.l(text, "0");
					if ( !isFalse ) {
						base.Subtract(left, right, options);
					}
				}
				return isTrue;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				bool parsed = ParseBoolean(left, right, options);
				left.IO((object) parsed);
				int first = parsed ? 1 : 0;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				// Passes the same operand as both sides, so a parse error names the string type
				// twice.
				return new XMl((object) ParseBoolean(value, value, options));
			}

			public static StringBooleanOperation Instance = new StringBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][string]. Compare swaps the operands so that the string is parsed as
		/// the left side of StringBooleanOperation, then negates the result. The parsed bool is
		/// handed back to the string, which is this call's right operand.
		/// </summary>
		private sealed class BooleanStringOperation : StringBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanStringOperation Instance = new BooleanStringOperation();
		}

		/// <summary>
		/// Short on the left, string on the right. The string is parsed with short.Parse on every
		/// use, and the parsed short is handed back through IO. Compare returns the raw difference,
		/// so 10 against "3" gives 7. Short minus short is computed in int, so it cannot overflow.
		/// </summary>
		private class ShortStringOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (short) left.wL() - ParseShort(right);
			}

			/// <summary>
			/// Parse failures, including out-of-range text such as "40000", are rethrown with the
			/// text and the cause's message only. The inner exception is dropped here, though rO or
			/// R wrap the error again.
			/// </summary>
			protected short ParseShort(XMP value) {
				try {
					short result = short.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Error parsing '" + value.wL() + "' as short: " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + ParseShort(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public static ShortStringOperation Instance = new ShortStringOperation();
		}

		/// <summary>
		/// Int against string. Compare returns -1, 0 or 1 through explicit tests rather than a
		/// difference, which could overflow for ints. Subtract still returns the raw difference.
		/// </summary>
		private class IntStringOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (int) left.wL() - this.ParseInt(right);
			}

			/// <summary>
			/// Same parse and hand-back as ParseShort, using int.Parse with the current culture's
			/// number format.
			/// </summary>
			protected int ParseInt(XMP value) {
				try {
					int result = int.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Error parsing '" + value.wL() + "' as integer: " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (int) left.wL() + this.ParseInt(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (int) left.wL();
				int second = this.ParseInt(right);
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public static IntStringOperation Instance = new IntStringOperation();
		}

		/// <summary>
		/// Mirror for [string][short]. Add swaps the operands, since addition commutes. Subtract
		/// reuses the negated base Compare, which works because ShortStringOperation.Compare
		/// returns the raw difference: "10" minus short 3 gives -(3 - 10) = 7. Convert parses the
		/// string into a short.
		/// </summary>
		private sealed class StringShortOperation : ShortStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseShort(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringShortOperation Instance = new StringShortOperation();
		}

		/// <summary>
		/// Mirror for [string][int]. Subtract negates the swapped raw difference, so "10" minus 3
		/// gives -(3 - 10) = 7. Compare negates the swapped three-way result, so "7" against 5
		/// gives -(-1) = 1.
		/// </summary>
		private sealed class StringIntOperation : IntStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(int)base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) this.ParseInt(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringIntOperation Instance = new StringIntOperation();
		}

		/// <summary>
		/// Long against string using long.Parse. Compare is three-way, and Subtract returns the raw
		/// long difference.
		/// </summary>
		private class LongStringOperation : Operation {
			private long Difference(XMP left, XMP right) {
				return (long) left.wL() - ParseLong(right);
			}

			protected long ParseLong(XMP value) {
				try {
					long result = long.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Error parsing '" + value.wL() + "' as long: " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (long) left.wL() + ParseLong(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				long first = (long) left.wL();
				long second = ParseLong(right);
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public static LongStringOperation Instance = new LongStringOperation();
		}

		/// <summary>
		/// Mirror for [string][long]; Convert parses the string into a long and hands it back to
		/// the source.
		/// </summary>
		private sealed class StringLongOperation : LongStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(long) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseLong(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringLongOperation Instance = new StringLongOperation();
		}

		/// <summary>
		/// Float against string using float.Parse, whose decimal separator follows the current
		/// culture. Compare is three-way, with NaN on either side giving -1.
		/// </summary>
		private class FloatStringOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (float) left.wL() - ParseFloat(right);
			}

			protected float ParseFloat(XMP value) {
				try {
					float result = float.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Error parsing '" + value.wL() + "' as float: " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (float) left.wL() + ParseFloat(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (float) left.wL();
				float second = ParseFloat(right);
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public static FloatStringOperation Instance = new FloatStringOperation();
		}

		/// <summary>
		/// Mirror for [string][float]; Convert parses the text into a float.
		/// </summary>
		private sealed class StringFloatOperation : FloatStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(float) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseFloat(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringFloatOperation Instance = new StringFloatOperation();
		}

		/// <summary>
		/// Double against string using double.Parse in the current culture. Compare is three-way,
		/// and failures carry the text in the message.
		/// </summary>
		private class DoubleStringOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (double) left.wL() - ParseDouble(right);
			}

			protected double ParseDouble(XMP value) {
				try {
					double result = double.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Error parsing '" + value.wL() + "' as double: " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (double) left.wL() + ParseDouble(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (double) left.wL();
				double second = ParseDouble(right);
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public static DoubleStringOperation Instance = new DoubleStringOperation();
		}

		/// <summary>
		/// Mirror for [string][double]; Convert parses the text into a double.
		/// </summary>
		private sealed class StringDoubleOperation : DoubleStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseDouble(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringDoubleOperation Instance = new StringDoubleOperation();
		}

		/// <summary>
		/// Widens the long to float, which keeps about 24 bits of precision, so large longs are
		/// rounded before Add, Subtract and Compare.
		/// </summary>
		private class LongFloatOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (long) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (long) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (long) left.wL();
				float second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (float) (long) value.wL());
			}

			public static LongFloatOperation Instance = new LongFloatOperation();
		}

		/// <summary>
		/// Widens the long to double, which is exact only up to 2^53 in magnitude:
		/// 9,007,199,254,740,993 becomes 9,007,199,254,740,992. Beyond that point, distinct values
		/// can compare equal.
		/// </summary>
		private class LongDoubleOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (long) left.wL() - (double) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (long) left.wL() + (double) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (long) left.wL();
				double second = (double) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (double) (long) value.wL());
			}

			public static LongDoubleOperation Instance = new LongDoubleOperation();
		}

		/// <summary>
		/// Short pair. C# promotes short arithmetic, so Add and Subtract return boxed ints: 30000 +
		/// 30000 gives 60000 as an int. Compare returns the raw difference, which stays within
		/// -65535 to 65535 and cannot overflow.
		/// </summary>
		private sealed class ShortOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (short) left.wL() - (short) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + (short) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static ShortOperation Instance = new ShortOperation();
		}

		/// <summary>
		/// Int pair. Add and Subtract are plain int arithmetic on the unboxed values, while Compare
		/// returns -1, 0 or 1 without subtracting.
		/// </summary>
		private sealed class IntOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (int) left.wL() - (int) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (int) left.wL() + (int) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (int) left.wL();
				int second = (int) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static IntOperation Instance = new IntOperation();
		}

		/// <summary>
		/// Promotes the short to int. Convert widens a short, so R into the int column yields a
		/// boxed int.
		/// </summary>
		private class ShortIntOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (short) left.wL() - (int) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + (int) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (short) left.wL();
				int second = (int) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (int) (short) value.wL());
			}

			public static ShortIntOperation Instance = new ShortIntOperation();
		}

		/// <summary>
		/// Promotes the short to long for all three operations; Convert yields a boxed long.
		/// </summary>
		private class ShortLongOperation : Operation {
			private long Difference(XMP left, XMP right) {
				return (short) left.wL() - (long) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (short) left.wL() + (long) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				long first = (short) left.wL();
				long second = (long) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (long) (short) value.wL());
			}

			public static ShortLongOperation Instance = new ShortLongOperation();
		}

		/// <summary>
		/// Mirror of ShortIntOperation. Add swaps the operands, Subtract returns -(right - left) on
		/// the swapped pair, and Compare negates the swapped result, so int 5 against short 2 gives
		/// -(-1) = 1. Convert returns the int unchanged, so it is never narrowed to short here.
		/// </summary>
		private sealed class IntShortOperation : ShortIntOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(int) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new IntShortOperation Instance = new IntShortOperation();
		}

		/// <summary>
		/// Promotes the int to long; Compare is three-way on the two longs.
		/// </summary>
		private class IntLongOperation : Operation {
			private long Difference(XMP left, XMP right) {
				return (int) left.wL() - (long) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (int) left.wL() + (long) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				long first = (int) left.wL();
				long second = (long) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (long) (int) value.wL());
			}

			public static IntLongOperation Instance = new IntLongOperation();
		}

		/// <summary>
		/// Mirror for [long][short] using the swap-and-negate pattern; the long is not narrowed.
		/// </summary>
		private sealed class LongShortOperation : ShortLongOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(long) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new LongShortOperation Instance = new LongShortOperation();
		}

		/// <summary>
		/// Mirror for [long][int]; Convert returns the long unchanged.
		/// </summary>
		private sealed class LongIntOperation : IntLongOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(long) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new LongIntOperation Instance = new LongIntOperation();
		}

		/// <summary>
		/// Long pair with three-way Compare; Subtract is a plain long difference.
		/// </summary>
		private sealed class LongOperation : Operation {
			private long Difference(XMP left, XMP right) {
				return (long) left.wL() - (long) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (long) left.wL() + (long) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				long first = (long) left.wL();
				long second = (long) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static LongOperation Instance = new LongOperation();
		}

		/// <summary>
		/// Mirror for [float][short]: the swapped difference is negated as a float.
		/// </summary>
		private sealed class FloatShortOperation : ShortFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(float) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new FloatShortOperation Instance = new FloatShortOperation();
		}

		/// <summary>
		/// Mirror for [float][int]; precision limits of IntFloatOperation apply.
		/// </summary>
		private sealed class FloatIntOperation : IntFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(float) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new FloatIntOperation Instance = new FloatIntOperation();
		}

		/// <summary>
		/// Mirror for [double][short]; the float stays a float in Convert.
		/// </summary>
		private sealed class DoubleShortOperation : ShortDoubleOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new DoubleShortOperation Instance = new DoubleShortOperation();
		}

		/// <summary>
		/// Mirror for [double][int], negating the swapped double difference.
		/// </summary>
		private sealed class DoubleIntOperation : IntDoubleOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new DoubleIntOperation Instance = new DoubleIntOperation();
		}

		/// <summary>
		/// Mirror for [float][long]; both sides are compared as floats.
		/// </summary>
		private sealed class FloatLongOperation : LongFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(float) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new FloatLongOperation Instance = new FloatLongOperation();
		}

		/// <summary>
		/// Mirror for [double][long]; both sides are compared as doubles.
		/// </summary>
		private sealed class DoubleLongOperation : LongDoubleOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new DoubleLongOperation Instance = new DoubleLongOperation();
		}

		/// <summary>
		/// Float pair with explicit three-way Compare, where NaN on either side gives -1.
		/// </summary>
		private sealed class FloatOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (float) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (float) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (float) left.wL();
				float second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static FloatOperation Instance = new FloatOperation();
		}

		/// <summary>
		/// Widens the float to double before comparing, so 0.1 against 0.1f gives -1: 0.1f widens
		/// to about 0.100000001, which is larger than 0.1.
		/// </summary>
		private class DoubleFloatOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (double) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (double) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (double) left.wL();
				double second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static DoubleFloatOperation Instance = new DoubleFloatOperation();
		}

		/// <summary>
		/// Mirror for [float][double]. Convert widens a float to double, so R into the double
		/// column yields the widened value.
		/// </summary>
		private sealed class FloatDoubleOperation : DoubleFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (double) (float) value.wL());
			}

			public static new FloatDoubleOperation Instance = new FloatDoubleOperation();
		}

		/// <summary>
		/// Double pair with explicit three-way Compare and plain double arithmetic.
		/// </summary>
		private sealed class DoubleOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (double) left.wL() - (double) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (double) left.wL() + (double) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (double) left.wL();
				double second = (double) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static DoubleOperation Instance = new DoubleOperation();
		}

		/// <summary>
		/// Decimal pair. Decimal arithmetic always checks for overflow, so a sum or difference
		/// beyond decimal's range throws OverflowException. Compare uses decimal.CompareTo, so 1.0m
		/// and 1.00m compare equal.
		/// </summary>
		private class DecimalOperation : Operation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + (decimal) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - (decimal) right.wL();
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = (decimal) right.wL();
				return first.CompareTo(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static DecimalOperation Instance = new DecimalOperation();
		}

		/// <summary>
		/// Converts the right long to decimal with new decimal(long), which is exact for every
		/// long.
		/// </summary>
		private class DecimalLongOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((long) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((long) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((long) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalLongOperation Instance = new DecimalLongOperation();
		}

		/// <summary>
		/// Mirror for [long][decimal]; Convert turns the long into a decimal for R.
		/// </summary>
		private sealed class LongDecimalOperation : DecimalLongOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) new decimal((long) value.wL()));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new LongDecimalOperation Instance = new LongDecimalOperation();
		}

		/// <summary>
		/// Widens the right short through int for the decimal(int) constructor.
		/// </summary>
		private class DecimalShortOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((int) (short) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((int) (short) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((int) (short) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalShortOperation Instance = new DecimalShortOperation();
		}

		/// <summary>
		/// Converts the right int to decimal exactly before each operation.
		/// </summary>
		private class DecimalIntOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((int) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((int) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((int) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalIntOperation Instance = new DecimalIntOperation();
		}

		/// <summary>
		/// Mirror for [short][decimal]; Convert yields a decimal from the short.
		/// </summary>
		private sealed class ShortDecimalOperation : DecimalShortOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) new decimal((int) (short) value.wL()));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new ShortDecimalOperation Instance = new ShortDecimalOperation();
		}

		/// <summary>
		/// Mirror for [int][decimal]; Convert yields a decimal from the int.
		/// </summary>
		private sealed class IntDecimalOperation : DecimalIntOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) new decimal((int) value.wL()));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new IntDecimalOperation Instance = new IntDecimalOperation();
		}

		/// <summary>
		/// new decimal(float) throws OverflowException for NaN, infinities and values outside
		/// decimal's range. Such floats make Add, Subtract and Compare throw, and rO reports that
		/// as a cannot-compare error.
		/// </summary>
		private class DecimalFloatOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((float) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((float) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((float) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalFloatOperation Instance = new DecimalFloatOperation();
		}

		/// <summary>
		/// Mirror for [float][decimal]; Convert is subject to the same overflow on NaN or infinity.
		/// </summary>
		private sealed class FloatDecimalOperation : DecimalFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) new decimal((float) value.wL()));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new FloatDecimalOperation Instance = new FloatDecimalOperation();
		}

		/// <summary>
		/// Same conversion rules as DecimalFloatOperation through new decimal(double), including
		/// OverflowException for NaN and infinities.
		/// </summary>
		private class DecimalDoubleOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((double) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((double) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((double) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalDoubleOperation Instance = new DecimalDoubleOperation();
		}

		/// <summary>
		/// Mirror for [double][decimal], negating the swapped decimal difference.
		/// </summary>
		private sealed class DoubleDecimalOperation : DecimalDoubleOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) new decimal((double) value.wL()));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new DoubleDecimalOperation Instance = new DoubleDecimalOperation();
		}

		/// <summary>
		/// Decimal against string using decimal.Parse in the current culture. A failure is rethrown
		/// as "Parsing error" plus the message, without the text or the inner exception.
		/// </summary>
		private class DecimalStringOperation : DecimalOperation {
			protected decimal ParseDecimal(XMP value) {
				try {
					decimal result = decimal.Parse(value.wL().ToString());
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Parsing error " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + ParseDecimal(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - ParseDecimal(right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = ParseDecimal(right);
				return first.CompareTo(second);
			}

			public static new DecimalStringOperation Instance = new DecimalStringOperation();
		}

		/// <summary>
		/// Mirror for [string][decimal]; Convert parses the text and hands the decimal back to the
		/// source.
		/// </summary>
		private sealed class StringDecimalOperation : DecimalStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseDecimal(value));
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new StringDecimalOperation Instance = new StringDecimalOperation();
		}

		/// <summary>
		/// Compares the decimal directly with 1 or 0, so decimal 5 against true gives a positive
		/// result. Convert is true only for a value equal to 1, which includes 1.00m.
		/// </summary>
		private class DecimalBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = (bool) right.wL() ? new decimal(1) : new decimal(0);
				return first.CompareTo(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				bool isOne = decimal.Compare((decimal) value.wL(), new decimal(1)) == 0;
				return new XMl((object) isOne);
			}

			public static DecimalBooleanOperation Instance = new DecimalBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][decimal]; arithmetic throws through BooleanMismatchOperation.
		/// </summary>
		private sealed class BooleanDecimalOperation : DecimalBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanDecimalOperation Instance = new BooleanDecimalOperation();
		}

		/// <summary>
		/// Byte pair. Byte arithmetic is promoted to int, so 200 + 100 returns the int 300 without
		/// wrapping. Compare returns the raw difference, within -255 to 255.
		/// </summary>
		private sealed class ByteOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (byte) left.wL() - (byte) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (byte) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static ByteOperation Instance = new ByteOperation();
		}

		/// <summary>
		/// Byte against short. Compare returns the raw int difference, and Convert widens a byte to
		/// short.
		/// </summary>
		private class ByteShortOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (byte) left.wL() - (short) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (short) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (short) (byte) value.wL());
			}

			public static ByteShortOperation Instance = new ByteShortOperation();
		}

		/// <summary>
		/// Byte against int. Compare is three-way, while Subtract returns the raw int difference.
		/// </summary>
		private class ByteIntOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (byte) left.wL() - (int) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (int) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (byte) left.wL();
				int second = (int) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (int) (byte) value.wL());
			}

			public static ByteIntOperation Instance = new ByteIntOperation();
		}

		/// <summary>
		/// Byte against long, computed in long; Convert yields a boxed long.
		/// </summary>
		private class ByteLongOperation : Operation {
			private long Difference(XMP left, XMP right) {
				return (byte) left.wL() - (long) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (long) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				long first = (byte) left.wL();
				long second = (long) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (long) (byte) value.wL());
			}

			public static ByteLongOperation Instance = new ByteLongOperation();
		}

		/// <summary>
		/// Byte against float, computed in float; every byte is exact as a float.
		/// </summary>
		private class ByteFloatOperation : Operation {
			private float Difference(XMP left, XMP right) {
				return (byte) left.wL() - (float) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (float) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				float first = (byte) left.wL();
				float second = (float) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (float) (byte) value.wL());
			}

			public static ByteFloatOperation Instance = new ByteFloatOperation();
		}

		/// <summary>
		/// Byte against double, computed in double; Convert yields a boxed double.
		/// </summary>
		private class ByteDoubleOperation : Operation {
			private double Difference(XMP left, XMP right) {
				return (byte) left.wL() - (double) right.wL();
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + (double) right.wL();
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				double first = (byte) left.wL();
				double second = (double) right.wL();
				return first == second ? 0 : first > second ? 1 : -1;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) (double) (byte) value.wL());
			}

			public static ByteDoubleOperation Instance = new ByteDoubleOperation();
		}

		/// <summary>
		/// Mirror for [short][byte]: Subtract and Compare negate the swapped raw difference.
		/// </summary>
		private sealed class ShortByteOperation : ByteShortOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(int) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new ShortByteOperation Instance = new ShortByteOperation();
		}

		/// <summary>
		/// Mirror for [int][byte], using the swap-and-negate pattern.
		/// </summary>
		private sealed class IntByteOperation : ByteIntOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(int) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new IntByteOperation Instance = new IntByteOperation();
		}

		/// <summary>
		/// Mirror for [long][byte], using the swap-and-negate pattern.
		/// </summary>
		private sealed class LongByteOperation : ByteLongOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(long) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new LongByteOperation Instance = new LongByteOperation();
		}

		/// <summary>
		/// Mirror for [float][byte]; the float is left unchanged by Convert.
		/// </summary>
		private sealed class FloatByteOperation : ByteFloatOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(float) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new FloatByteOperation Instance = new FloatByteOperation();
		}

		/// <summary>
		/// Mirror for [double][byte]; the double is left unchanged by Convert.
		/// </summary>
		private sealed class DoubleByteOperation : ByteDoubleOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(double) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new DoubleByteOperation Instance = new DoubleByteOperation();
		}

		/// <summary>
		/// Widens the right byte through int to decimal for each operation.
		/// </summary>
		private class DecimalByteOperation : DecimalOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() + new decimal((int) (byte) right.wL());
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return (decimal) left.wL() - new decimal((int) (byte) right.wL());
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				decimal first = (decimal) left.wL();
				decimal second = new decimal((int) (byte) right.wL());
				return first.CompareTo(second);
			}

			public static new DecimalByteOperation Instance = new DecimalByteOperation();
		}

		/// <summary>
		/// Mirror for [byte][decimal]; Convert yields a decimal from the byte.
		/// </summary>
		private sealed class ByteDecimalOperation : DecimalByteOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(decimal) base.Subtract(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				decimal converted = new decimal((int) (byte) value.wL());
				return new XMl((object) converted);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public static new ByteDecimalOperation Instance = new ByteDecimalOperation();
		}

		/// <summary>
		/// Byte against string. Compare returns the raw difference.
		/// </summary>
		private class ByteStringOperation : Operation {
			private int Difference(XMP left, XMP right) {
				return (byte) left.wL() - ParseByte(right);
			}

			/// <summary>
			/// NumberStyles.Integer accepts surrounding whitespace and a leading sign, but values
			/// outside 0 to 255, such as "300" or "-1", fail and are rethrown as "Parsing error".
			/// </summary>
			protected byte ParseByte(XMP value) {
				try {
					byte result = byte.Parse(value.wL().ToString(), System.Globalization.NumberStyles.Integer);
					value.IO((object) result);
					return result;
				} catch (System.Exception error) {
					throw new System.Exception("Parsing error " + error.Message);
				}
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return (byte) left.wL() + ParseByte(right);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return Difference(left, right);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static ByteStringOperation Instance = new ByteStringOperation();
		}

		/// <summary>
		/// Mirror for [string][byte]; Convert parses the text and hands the byte back to the
		/// source.
		/// </summary>
		private sealed class StringByteOperation : ByteStringOperation {
			public override object Add(XMP left, XMP right, Xoe options) {
				return base.Add(right, left, options);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return -(int) base.Subtract(right, left, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseByte(value));
			}

			public static new StringByteOperation Instance = new StringByteOperation();
		}

		/// <summary>
		/// Same 0 or 1 comparison as the other integral types, but Convert treats any nonzero byte
		/// as true.
		/// </summary>
		private class ByteBooleanOperation : BooleanMismatchOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				int first = (byte) left.wL() == 0 ? 0 : 1;
				int second = (bool) right.wL() ? 1 : 0;
				return first - second;
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ((byte) value.wL() != 0));
			}

			public static ByteBooleanOperation Instance = new ByteBooleanOperation();
		}

		/// <summary>
		/// Mirror for [boolean][byte], negating the swapped comparison.
		/// </summary>
		private sealed class BooleanByteOperation : ByteBooleanOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new BooleanByteOperation Instance = new BooleanByteOperation();
		}

		/// <summary>
		/// Orders byte arrays first by length, then by the first differing byte. {1, 2} against {1,
		/// 5} gives -3, and {9} against {0, 0} gives -1 from the lengths alone. Subtract returns
		/// the same value.
		/// </summary>
		private sealed class BinaryOperation : GenericOperation {
			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Compare(left, right, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				byte[] first = (byte[]) left.wL();
				byte[] second = (byte[]) right.wL();
				if ( first.Length != second.Length ) {
					return first.Length - second.Length;
				}
				int difference = 0;
				for (int index = 0; difference == 0 && index < first.Length; index++) {
					difference = first[index] - second[index];
				}
				return difference;
			}

			/// <summary>
			/// Reduces the array to an int hash that starts at 1 and multiplies by 31 per byte. For
			/// {1, 2}: 31 × 1 + 1 = 32, then 31 × 32 + 2 = 994. This is the only non-generic cell
			/// in the binary row, so R into the binary column returns this int.
			/// </summary>
			public override XMP Convert(XMP value, int type, Xoe options) {
				byte[] bytes = (byte[]) value.wL();
				int hash = 1;
				foreach (byte item in bytes) {
					hash = 31 * hash + item;
				}
				return new XMl((object) hash);
			}

			public static new BinaryOperation Instance = new BinaryOperation();
		}

		/// <summary>
		/// Time pair. Ordering is delegated to yr.ue, Add is unsupported and yields null, and
		/// Subtract returns the comparison.
		/// </summary>
		private sealed class TimeOperation : Operation {
			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Compare(left, right, options);
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return null;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				yr first = (yr) left.wL();
				yr second = (yr) right.wL();
				return first.ue(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static TimeOperation Instance = new TimeOperation();
		}

		/// <summary>
		/// Time on the left, string on the right. The string is parsed and handed back to the right
		/// operand through IO before comparing.
		/// </summary>
		private class TimeStringOperation : Operation {
			/// <summary>
			/// The parser may return a yr, which is used as is, or a uS, which ToTime turns into a
			/// yr. A null result fails the yr test and casts to a null uS, so it throws "Wrong time
			/// literal."; any other type makes the cast throw.
			/// </summary>
			protected yr ParseTime(XMP value, Xoe options) {
				string text = System.Convert.ToString(value.wL());
				object parsed = options.ex(true).X(text, 17, 0);
				if ( parsed is yr ) {
					return (yr) parsed;
				}
				uS date = (uS) parsed;
				if ( date == null ) {
					throw new System.Exception("Wrong time literal.");
				}
				return XMX.ToTime(date);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Compare(left, right, options);
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return null;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				yr first = (yr) left.wL();
				yr second = this.ParseTime(right, options);
				right.IO(second);
				return first.ue(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static TimeStringOperation Instance = new TimeStringOperation();
		}

		/// <summary>
		/// Mirror with the string on the left. Convert wraps the parsed yr with the three-argument
		/// XMl constructor, passing 17 and false.
		/// </summary>
		private sealed class StringTimeOperation : TimeStringOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				yr first = this.ParseTime(left, options);
				yr second = (yr) right.wL();
				left.IO(first);
				return first.ue(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) this.ParseTime(value, options), 17, false);
			}

			public static new StringTimeOperation Instance = new StringTimeOperation();
		}

		/// <summary>
		/// Compares a time with a date by reducing the date to a yr with ToTime. That yr is handed
		/// back to the date operand through IO.
		/// </summary>
		private class TimeDateOperation : Operation {
			protected yr DateToTime(XMP value) {
				uS date = (uS) value.wL();
				return XMX.ToTime(date);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Compare(left, right, options);
			}

			public override object Add(XMP left, XMP right, Xoe options) {
				return null;
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				yr first = (yr) left.wL();
				yr second = this.DateToTime(right);
				right.IO(second);
				return first.ue(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static TimeDateOperation Instance = new TimeDateOperation();
		}

		/// <summary>
		/// Mirror for [date][time]: the left date is reduced and handed back. Convert also wraps
		/// the result with the three-argument XMl constructor.
		/// </summary>
		private sealed class DateTimeOperation : TimeDateOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				yr first = this.DateToTime(left);
				yr second = (yr) right.wL();
				left.IO(first);
				return first.ue(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) this.DateToTime(value), 17, false);
			}

			public static new DateTimeOperation Instance = new DateTimeOperation();
		}

		/// <summary>
		/// Guid pair compared with Guid.CompareTo. Add is the generic null, and Subtract returns
		/// the comparison. ParseGuid gives the string-guid handlers their parser through
		/// options.ex(true).XO.
		/// </summary>
		private class GuidOperation : GenericOperation {
			protected System.Guid ParseGuid(XMP value, Xoe options) {
				// The operand must hold a string; the direct cast throws InvalidCastException
				// otherwise.
				string text = (string) value.wL();
				return options.ex(true).XO(text);
			}

			public override object Subtract(XMP left, XMP right, Xoe options) {
				return this.Compare(left, right, options);
			}

			public override int Compare(XMP left, XMP right, Xoe options) {
				System.Guid first = (System.Guid) left.wL();
				System.Guid second = (System.Guid) right.wL();
				return first.CompareTo(second);
			}

			public static new GuidOperation Instance = new GuidOperation();
		}

		/// <summary>
		/// String on the left: it is parsed, handed back to the left operand and then compared.
		/// Convert wraps the parsed Guid with the three-argument XMl constructor, passing 9 and
		/// false.
		/// </summary>
		private class StringGuidOperation : GuidOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				System.Guid first = ParseGuid(left, options);
				System.Guid second = (System.Guid) right.wL();
				left.IO((object) first);
				return first.CompareTo(second);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return new XMl((object) ParseGuid(value, options), 9, false);
			}

			public static new StringGuidOperation Instance = new StringGuidOperation();
		}

		/// <summary>
		/// Mirror for [uuid][string]. Compare swaps the operands so the string is parsed as the
		/// base's left side, then negates; Convert returns the Guid as is.
		/// </summary>
		private sealed class GuidStringOperation : StringGuidOperation {
			public override int Compare(XMP left, XMP right, Xoe options) {
				return -base.Compare(right, left, options);
			}

			public override XMP Convert(XMP value, int type, Xoe options) {
				return value;
			}

			public static new GuidStringOperation Instance = new GuidStringOperation();
		}

		/// <summary>
		/// Closed set of type tags. The constructor is private, so the 14 static instances below
		/// are the only ones. Each takes the next ordinal in declaration order, from chk = 0 to R =
		/// 13. Those ordinals index the operations table and drive TypeName, so reordering or
		/// inserting a field shifts every later index.
		/// </summary>
		public sealed class uV : System.IComparable<XMX.uV> {
			private int ordinal = 0;
			private uV() {
				ordinal = nextOrdinal++;
			}
			public int a() {
				return ordinal;
			}
			/// <summary>
			/// Orders tags by declaration position through the ordinal difference.
			/// </summary>
			public int CompareTo(XMX.uV other) {
				return ordinal - other.ordinal;
			}
			private static int nextOrdinal = 0;
			public static XMX.uV chk = new XMX.uV();
			public static XMX.uV chl = new XMX.uV();
			public static XMX.uV D = new XMX.uV();
			public static XMX.uV e = new XMX.uV();
			public static XMX.uV u = new XMX.uV();
			public static XMX.uV C = new XMX.uV();
			public static XMX.uV S = new XMX.uV();
			public static XMX.uV p = new XMX.uV();
			public static XMX.uV t = new XMX.uV();
			public static XMX.uV M = new XMX.uV();
			public static XMX.uV chm = new XMX.uV();
			public static XMX.uV h = new XMX.uV();
			public static XMX.uV B = new XMX.uV();
			/// <summary>
			/// Tag for null and unrecognized values: the last row and column, which hold only
			/// generic handlers.
			/// </summary>
			public static XMX.uV R = new XMX.uV();
		}

		// Default value per data type
		private sealed class DefaultValues {
			public static XMP ByteValue;
			public static XMP ShortValue;
			public static XMP IntValue;
			public static XMP LongValue;
			public static XMP FloatValue;
			public static XMP DoubleValue;
			public static XMP StringValue;
			public static XMP BooleanValue;
			public static XMP DateValue;
			public static XMP DecimalValue;
			public static XMP BinaryValue;
			public static XMP TimeValue;
			public static XMP NullValue;

			/// <summary>
			/// Runs once, when DefaultValues is first used, and W hands out these same instances
			/// afterwards. DateValue captures System.DateTime.Now at that moment and stays fixed.
			/// BooleanValue is true, while the numeric defaults are zero.
			/// </summary>
			static DefaultValues() {
				ByteValue = new XMl((object) (byte) 0);
				ShortValue = new XMl((object) (short) 0);
				IntValue = new XMl((object) 0);
				LongValue = new XMl((object) 0L);
				FloatValue = new XMl((object) 0f);
				DoubleValue = new XMl((object) 0d);
				StringValue = new XMl((object) "");
				BooleanValue = new XMl((object) true);
				DateValue = new XMl((object) new uS(System.DateTime.Now));
				DecimalValue = new XMl((object) new decimal(0));
				// A one-element array whose single byte is zero.
				BinaryValue = new XMl((object) new byte[1]);
				// Built by yr.A with four zero components.
				TimeValue = new XMl((object) yr.A(0, 0, 0, 0));
				NullValue = new XMl((object) null);
			}
		}
	}
}
