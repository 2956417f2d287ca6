/*
 * Types and evaluates the SQL '&' operator over literal values. Each operand is sorted into a
 * class: 0 NULL, 1 integer or boolean, 2 string, 3 binary, 4 anything else. CheckClasses then
 * rejects bad pairings, and the result type is the wider integer type, or the integer side's type
 * when only one side is integer. GetResultType works on bare type codes, while CombineOperands and
 * BitwiseAndLong classify literals, validate them, convert both sides to longs at the result type
 * and AND them.
 */
namespace QueryRewriting {
	using System;
	internal sealed class BitwiseAndEvaluator {
		/// <summary>
		/// Works on type codes, where -99 is the NULL code, and throws the same errors as Validate.
		/// When neither side is in class 1, as in NULL &amp; NULL or NULL &amp; a string, the
		/// result falls back to type code 11. With codes 10 and 12, both are class 1, so WiderType
		/// keeps whichever Comparison.IsNarrower does not report as narrower.
		/// </summary>
		public static int GetResultType(int leftType, int rightType) {
			int leftClass = BitwiseAndEvaluator.ClassifyType(leftType);
			int rightClass = BitwiseAndEvaluator.ClassifyType(rightType);
			int check = BitwiseAndEvaluator.CheckClasses(leftClass, rightClass);
			if (check == 1) {
				throw BitwiseAndEvaluator.IncompatibleTypes(BitwiseAndEvaluator.TypeName(leftType), BitwiseAndEvaluator.TypeName(rightType));
			}
			if (check == 2) {
				throw BitwiseAndEvaluator.InvalidOperand(BitwiseAndEvaluator.TypeName(leftType));
			}
			int result;
			if (leftClass == 1 && rightClass == 1) {
				result = BitwiseAndEvaluator.WiderType(leftType, rightType);
			} else if (leftClass == 1) {
				result = leftType;
			} else if (rightClass == 1) {
				result = rightType;
			} else {
				result = 11;
			}
			return result;
		}

		/// <summary>
		/// Validation runs before the NULL check, so an invalid pairing still throws even when one
		/// side is NULL; otherwise a NULL side yields a NULL literal.
		/// </summary>
		public static LiteralValue CombineOperands(LiteralValue left, LiteralValue right) {
			int leftClass = BitwiseAndEvaluator.Classify(left);
			int rightClass = BitwiseAndEvaluator.Classify(right);
			BitwiseAndEvaluator.Validate(left, leftClass, right, rightClass);
			if (leftClass == 0 || rightClass == 0) {
				return LiteralValue.Null();
			}
			int resultType = BitwiseAndEvaluator.ResultType(left, leftClass, right, rightClass);
			return BitwiseAndEvaluator.MakeValue(resultType, BitwiseAndEvaluator.And(left, leftClass, right, rightClass, resultType));
		}

		/// <summary>
		/// Returns the bare long, without the NULL short-cut or the wrapping into a literal that
		/// CombineOperands does.
		/// </summary>
		public static long BitwiseAndLong(object leftValue, int leftType, object rightValue, int rightType) {
			LiteralValue left = new LiteralValue(leftType, leftValue, null);
			LiteralValue right = new LiteralValue(rightType, rightValue, null);
			int leftClass = BitwiseAndEvaluator.Classify(left);
			int rightClass = BitwiseAndEvaluator.Classify(right);
			BitwiseAndEvaluator.Validate(left, leftClass, right, rightClass);
			return BitwiseAndEvaluator.And(left, leftClass, right, rightClass, BitwiseAndEvaluator.ResultType(left, leftClass, right, rightClass));
		}

		private static long And(LiteralValue left, int leftClass, LiteralValue right, int rightClass, int resultType) {
			return BitwiseAndEvaluator.ToLong(left, leftClass, resultType) & BitwiseAndEvaluator.ToLong(right, rightClass, resultType);
		}

		/// <summary>
		/// Boolean kind is checked before the type code, so a boolean literal lands in class 1
		/// whatever its code, and a binary kind or code wins over an integer code.
		/// </summary>
		private static int Classify(LiteralValue value) {
			if (value == null || LiteralKind.Null == value.GetKind()) {
				return 0;
			}
			LiteralKind kind = value.GetKind();
			if (LiteralKind.Boolean == kind) {
				return 1;
			}
			if (LiteralKind.String == kind) {
				return 2;
			}
			if (LiteralKind.Binary == kind || BitwiseAndEvaluator.IsBinaryType(value.GetSqlType())) {
				return 3;
			}
			if (BitwiseAndEvaluator.IsIntegerType(value.GetSqlType())) {
				return 1;
			}
			return 4;
		}

		/// <summary>
		/// These four codes are the ones ByteWidth and MakeValue size and build.
		/// </summary>
		private static bool IsIntegerType(int type) {
			return type == 14 || type == 10 || type == 11 || type == 12;
		}

		private static bool IsBinaryType(int type) {
			return type == 1 || type == 1 || type == 1 || type == 1;
		}

		/// <summary>
		/// Unlike Classify, the bare code 3 joins class 1 here; 3 is also the code TypeOf gives
		/// boolean literals.
		/// </summary>
		private static int ClassifyType(int type) {
			if (type == -99) {
				return 0;
			}
			if (type == 3 || BitwiseAndEvaluator.IsIntegerType(type)) {
				return 1;
			}
			if (type == 16 || type == 23 || type == 16 || type == 16) {
				return 2;
			}
			if (BitwiseAndEvaluator.IsBinaryType(type)) {
				return 3;
			}
			return 4;
		}

		/// <summary>
		/// Returns 0 for an allowed pair, 1 for incompatible types and 2 when the operand type is
		/// invalid on its own. Class 4 on both sides gives 2, on one side 1. Otherwise string and
		/// binary (classes 2 and 3) may not meet each other, so binary &amp; string is 1, while
		/// binary &amp; integer and NULL &amp; string are 0.
		/// </summary>
		private static int CheckClasses(int leftClass, int rightClass) {
			if (leftClass == 4 || rightClass == 4) {
				if (leftClass == 4 && rightClass == 4) {
					return 2;
				}
				return 1;
			} else {
				bool leftIsText = leftClass == 2 || leftClass == 3;
				bool rightIsText = rightClass == 2 || rightClass == 3;
				int result;
				if (leftIsText && rightIsText) {
					result = 1;
				} else {
					result = 0;
				}
				return result;
			}
		}

		private static void Validate(LiteralValue left, int leftClass, LiteralValue right, int rightClass) {
			int check = BitwiseAndEvaluator.CheckClasses(leftClass, rightClass);
			if (check == 1) {
				throw BitwiseAndEvaluator.IncompatibleTypes(BitwiseAndEvaluator.TypeName(left), BitwiseAndEvaluator.TypeName(right));
			}
			if (check == 2) {
				throw BitwiseAndEvaluator.InvalidOperand(BitwiseAndEvaluator.TypeName(left));
			}
		}

		private static int WiderType(int leftType, int rightType) {
			return (!Comparison.IsNarrower(leftType, rightType)) ? leftType : rightType;
		}

		/// <summary>
		/// If the left side is not class 1 the right side's type is used, otherwise the left's. So
		/// a binary left with a type 11 right gives 11, and the bytes are then read four at a time.
		/// </summary>
		private static int ResultType(LiteralValue left, int leftClass, LiteralValue right, int rightClass) {
			if (leftClass == 1 && rightClass == 1) {
				return BitwiseAndEvaluator.WiderType(BitwiseAndEvaluator.TypeOf(left), BitwiseAndEvaluator.TypeOf(right));
			}
			if (leftClass != 1) {
				return BitwiseAndEvaluator.TypeOf(right);
			}
			return BitwiseAndEvaluator.TypeOf(left);
		}

		private static int TypeOf(LiteralValue value) {
			return (LiteralKind.Boolean != value.GetKind()) ? value.GetSqlType() : 3;
		}

		/// <summary>
		/// Binary values are decoded from their bytes. Everything else goes through its formatted
		/// text, parsed as a 0/1 bit when the operand is boolean or the result type is 3.
		/// </summary>
		private static long ToLong(LiteralValue value, int valueClass, int resultType) {
			if (valueClass == 3) {
				return BitwiseAndEvaluator.BytesToLong(value, resultType);
			}
			string text = value.Format(null);
			if (LiteralKind.Boolean == value.GetKind() || resultType == 3) {
				return BitwiseAndEvaluator.ParseBit(text);
			}
			return BitwiseAndEvaluator.ParseLong(text);
		}

		private static long ParseLong(string text) {
			long result = 0L;
			try {
				result = StringUtil.ParseLong(text, 0L);
			}
			catch (Exception) {
			}
			return result;
		}

		/// <summary>
		/// Any non-zero number gives 1. Text that is not a number is tried as a boolean, and text
		/// that is neither gives 0 instead of an error.
		/// </summary>
		private static long ParseBit(string text) {
			int result;
			try {
				result = (StringUtil.ParseLong(text, 0L) != 0L) ? 1 : 0;
			}
			catch (Exception) {
				try {
					result = (StringUtil.ParseBoolean(text, false) ? 1 : 0);
				}
				catch (Exception) {
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the rightmost bytes, as many as the result type's width, most significant first.
		/// Masking with 255 stops a negative sbyte from spreading sign bits into the long. Example:
		/// bytes 01 02 FF at type 10 keep the last two, giving 0x02FF = 767. A raw value that is
		/// not an sbyte array raises a conversion error.
		/// </summary>
		private static long BytesToLong(LiteralValue value, int resultType) {
			object raw = value.GetValue();
			if (!(raw is sbyte[])) {
				throw BitwiseAndEvaluator.ConversionFailed(value, (raw == null) ? "" : raw.ToString(), resultType);
			}
			sbyte[] bytes = (sbyte[])raw;
			int width = BitwiseAndEvaluator.ByteWidth(resultType);
			int count = (bytes.Length >= width) ? width : bytes.Length;
			long result = 0L;
			int index = bytes.Length - count;
			while (index < bytes.Length) {
				result = (result << 8 | (long)(bytes[index] & 255));
				index++;
			}
			// Result type 3 collapses any non-zero bytes to 1.
			if (resultType == 3) {
				int bit = (result != 0L) ? 1 : 0;
				return bit;
			}
			// Sign correction happens only when the bytes filled the full width, so a shorter
			// array stays positive. Example: FF FE at type 10 gives 65534, and bit 15 turns it
			// into -2. Type 12 needs no correction, since eight shifted bytes already set the
			// long's own sign bit.
			if (count == width) {
				if (resultType == 10 && (result & 32768L) != 0L) {
					result -= 65536L;
				} else if (resultType == 11 && (result & 2147483648L) != 0L) {
					result -= 4294967296L;
				} else if (resultType == 14 && (result & 128L) != 0L) {
					result -= 256L;
				}
			}
			return result;
		}

		/// <summary>
		/// Type 14, code 3 and any other code read a single byte.
		/// </summary>
		private static int ByteWidth(int type) {
			if (type == 10) {
				return 2;
			}
			if (type == 11) {
				return 4;
			}
			if (type == 12) {
				return 8;
			}
			return 1;
		}

		/// <summary>
		/// Type 3 becomes the TRUE or FALSE literal, type 12 keeps the long, and 11 and 10 store an
		/// int. Any other code falls through to a type 14 int literal.
		/// </summary>
		private static LiteralValue MakeValue(int type, long value) {
			if (type == 3) {
				return (value == 0L) ? LiteralValue.False() : LiteralValue.True();
			}
			if (type == 12) {
				return new LiteralValue(12, value, null);
			}
			if (type == 11) {
				return new LiteralValue(11, (int)value, null);
			}
			if (type == 10) {
				return new LiteralValue(10, (int)value, null);
			}
			return new LiteralValue(14, (int)value, null);
		}

		/// <summary>
		/// Builds the name used in error messages. NULL literals give "NULL", and Unknown kinds
		/// outside the integer codes give "unknown". Boolean, Binary and Numeric kinds are mapped
		/// to codes 3, 1 and 6 before lookup, though Numeric keeps codes 5 and 17.
		/// </summary>
		private static string TypeName(LiteralValue value) {
			if (value == null || LiteralKind.Null == value.GetKind()) {
				return BitwiseAndEvaluator.TypeName(-99);
			}
			LiteralKind kind = value.GetKind();
			int type = value.GetSqlType();
			if (LiteralKind.Unknown == kind && !BitwiseAndEvaluator.IsIntegerType(type)) {
				return "unknown";
			}
			if (LiteralKind.Boolean == kind) {
				type = 3;
			} else if (LiteralKind.Binary == kind && !BitwiseAndEvaluator.IsBinaryType(type)) {
				type = 1;
			} else if (LiteralKind.Numeric == kind && type != 5 && type != 17) {
				type = 6;
			}
			return BitwiseAndEvaluator.TypeName(type);
		}

		/// <summary>
		/// Unsigned codes outside the integer set all share the single name "unsigned".
		/// </summary>
		private static string TypeName(int type) {
			if (type == -99) {
				return "NULL";
			}
			if (DefaultValues2.IsUnsigned(type) && !BitwiseAndEvaluator.IsIntegerType(type)) {
				return "unsigned";
			}
			return DefaultValues2.GetTypeName(type);
		}

		private static CodedException IncompatibleTypes(string leftName, string rightName) {
			string text = "The data types {0} and {1} are incompatible in the '{2}' operator.";
			object[] array = new object[3];
			array[0] = leftName;
			array[1] = rightName;
			array[2] = "&";
			return ErrorFactory2.Create(text, array);
		}

		private static CodedException InvalidOperand(string typeName) {
			string text = "Operand data type {0} is invalid for '{1}' operator.";
			object[] array = new object[2];
			array[0] = typeName;
			array[1] = "&";
			return ErrorFactory2.Create(text, array);
		}

		private static CodedException ConversionFailed(LiteralValue value, string text, int targetType) {
			string sourceName = BitwiseAndEvaluator.TypeName(value);
			string targetName = DefaultValues2.GetTypeName(targetType);
			string message = "Conversion failed when converting the {0} value '{1}' to data type {2}.";
			object[] array = new object[3];
			array[0] = sourceName;
			array[1] = text;
			array[2] = targetName;
			return ErrorFactory2.Create(message, array);
		}
	}
}
