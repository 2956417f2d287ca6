/*
 * This node evaluates a binary operator over two child ColumnSources for one row. GetResultType
 * resolves the result type code once and caches it in resultType. Evaluate then uses that code to
 * pick an Int64, UInt64, Double or Decimal helper and casts the helper's result to the width the
 * code selects. Bitwise AND follows its own path: the type comes from BitwiseAndEvaluator and the
 * value is built by EvaluateBitwiseAnd. Concatenation, and addition when the type code is 16, join
 * the string forms of both operands.
 */
using System;
using System.Resources;

namespace QueryRewriting
{
	internal sealed partial class ArithmeticExpression : Hl
	{
		public ArithmeticExpression(ColumnSource left, BinaryOperator op, ColumnSource right)
		{
			this.left = left;
			this.op = op;
			this.right = right;
		}

		public override object Evaluate(IMetadataSource2 source, DataReaderWrapper reader)
		{
			// For bitwise AND, the type is resolved before either operand is read. A type error is
			// therefore raised even when the left value later turns out to be null.
			if (BinaryOperator.BitwiseAnd == this.op)
			{
				this.GetResultType(source);
			}
			object obj = this.left.Evaluate(source, reader);
			object result;
			// Nulls propagate: a null left operand returns null without evaluating the right
			// operand, and a null right operand returns null too.
			if (obj == null)
			{
				result = null;
			}
			else
			{
				object obj2 = this.right.Evaluate(source, reader);
				if (obj2 == null)
				{
					result = null;
				}
				else
				{
					jci converter = source.nI();
					if (BinaryOperator.Concat == this.op)
					{
						// converter.pn is called with "" as its second argument for each operand,
						// and the two results are joined with string +.
						result = converter.pn(obj, "") + converter.pn(obj2, "");
					}
					else
					{
						ResolvedInfo info = this.GetResultType(source);
						if (BinaryOperator.BitwiseAnd == this.op)
						{
							result = this.EvaluateBitwiseAnd(source, obj, obj2, info);
						}
						else if (BinaryOperator.Add == this.op && 16 == info.w)
						{
							result = converter.pn(obj, "") + converter.pn(obj2, "");
						}
						else
						{
							// The cached type code picks the helper and the final cast. For
							// example, code 11 runs EvaluateInt64 and casts the long to int, and
							// code 18 runs EvaluateUInt64 and casts to ushort. Any code not listed
							// throws InvalidExpression.
							switch (info.w)
							{
							case 2:
								result = (byte)this.EvaluateUInt64(source, obj, obj2, this.op);
								break;
							case 7:
							case 21:
								result = this.EvaluateDecimal(source, obj, obj2, this.op);
								break;
							case 8:
								result = this.EvaluateDouble(source, obj, obj2, this.op);
								break;
							case 10:
								result = (short)this.EvaluateInt64(source, obj, obj2, this.op);
								break;
							case 11:
								result = (int)this.EvaluateInt64(source, obj, obj2, this.op);
								break;
							case 12:
								result = this.EvaluateInt64(source, obj, obj2, this.op);
								break;
							case 14:
								result = (sbyte)this.EvaluateInt64(source, obj, obj2, this.op);
								break;
							case 15:
								result = (float)this.EvaluateDouble(source, obj, obj2, this.op);
								break;
							case 18:
								result = (ushort)this.EvaluateUInt64(source, obj, obj2, this.op);
								break;
							case 19:
								result = (uint)this.EvaluateUInt64(source, obj, obj2, this.op);
								break;
							case 20:
								result = this.EvaluateUInt64(source, obj, obj2, this.op);
								break;
							default:
								throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
							}
						}
					}
				}
			}
			return result;
		}

		public override ResolvedInfo GetResultType(IMetadataSource2 source)
		{
			// The type is computed on the first call only. Later calls return the cached object
			// even if the source differs.
			if (this.resultType == null)
			{
				ResolvedInfo leftInfo = this.left.GetResultType(source);
				ResolvedInfo rightInfo = this.right.GetResultType(source);
				if (BinaryOperator.BitwiseAnd == this.op)
				{
					this.resultType = this.ResolveBitwiseType(leftInfo, rightInfo, source);
				}
				else
				{
					this.resultType = leftInfo;
					// The left operand's type is the default. It is replaced by the right
					// operand's type when Comparison.x returns true for the two codes.
					if (Comparison.x(leftInfo.w, rightInfo.w))
					{
						this.resultType = rightInfo;
					}
				}
			}
			return this.resultType;
		}

		private ResolvedInfo ResolveBitwiseType(ResolvedInfo leftInfo, ResolvedInfo rightInfo, IMetadataSource2 source)
		{
			// Both operands pass through D with their resolved info before BitwiseAndEvaluator
			// chooses the code.
			int num = BitwiseAndEvaluator.GetResultType(this.D(this.left, leftInfo, source), this.D(this.right, rightInfo, source));
			ResolvedInfo result;
			// An operand whose type already has the chosen code is reused. Only when neither
			// matches is a new ResolvedInfo built from the three values DefaultValues2.e returns
			// for that code.
			if (leftInfo.w == num)
			{
				result = leftInfo;
			}
			else if (rightInfo.w == num)
			{
				result = rightInfo;
			}
			else
			{
				int[] array = DefaultValues2.e(source.nw(), num, null, null, null, false);
				result = new ResolvedInfo(num, array[0], array[1], array[2]);
			}
			return result;
		}

		public override bool IsConstant()
		{
			// The expression is constant only when both children are constant.
			return this.left.IsConstant() && this.right.IsConstant();
		}

		private long EvaluateInt64(IMetadataSource2 source, object leftValue, object rightValue, BinaryOperator operation)
		{
			jci converter = source.nI();
			// Both operands are read through converter.pg with 0L as the second argument.
			long l = converter.pg(leftValue, 0L);
			long r = converter.pg(rightValue, 0L);
			if (BinaryOperator.Add == operation)
			{
				return r + l;
			}
			if (BinaryOperator.Subtract == operation)
			{
				return l - r;
			}
			if (BinaryOperator.Modulo == operation)
			{
				// With r equal to 0, both % and / on long throw DivideByZeroException.
				return l % r;
			}
			if (BinaryOperator.Multiply == operation)
			{
				return l * r;
			}
			if (BinaryOperator.Divide == operation)
			{
				return l / r;
			}
			throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
		}

		private ulong EvaluateUInt64(IMetadataSource2 source, object leftValue, object rightValue, BinaryOperator operation)
		{
			jci converter = source.nI();
			// The (ulong) cast unboxes the object that Ka returns, so Ka must hand back a boxed
			// ulong here.
			ulong l = (ulong)converter.Ka(leftValue, 20, 0, (object)0);
			ulong r = (ulong)converter.Ka(rightValue, 20, 0, (object)0);
			if (BinaryOperator.Add == operation)
			{
				return r + l;
			}
			if (BinaryOperator.Subtract == operation)
			{
				// Unless overflow checking is enabled for the build, unsigned subtraction wraps
				// around. For example, 3 - 5 gives 18446744073709551614.
				return l - r;
			}
			if (BinaryOperator.Modulo == operation)
			{
				return l % r;
			}
			if (BinaryOperator.Multiply == operation)
			{
				return l * r;
			}
			if (BinaryOperator.Divide == operation)
			{
				return l / r;
			}
			throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
		}

		private double EvaluateDouble(IMetadataSource2 source, object leftValue, object rightValue, BinaryOperator operation)
		{
			jci converter = source.nI();
			double l = converter.pR(leftValue, 0.0);
			double r = converter.pR(rightValue, 0.0);
			if (BinaryOperator.Add == operation)
			{
				return r + l;
			}
			if (BinaryOperator.Subtract == operation)
			{
				return l - r;
			}
			if (BinaryOperator.Modulo == operation)
			{
				// Double division and modulo by zero do not throw; they yield infinity or NaN.
				return l % r;
			}
			if (BinaryOperator.Multiply == operation)
			{
				return l * r;
			}
			if (BinaryOperator.Divide == operation)
			{
				return l / r;
			}
			throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
		}

		private decimal EvaluateDecimal(IMetadataSource2 source, object leftValue, object rightValue, BinaryOperator operation)
		{
			jci converter = source.nI();
			// Both operands are read through converter.pI with 0m as the second argument.
			decimal l = converter.pI(leftValue, 0m);
			decimal r = converter.pI(rightValue, 0m);
			if (BinaryOperator.Add == operation)
			{
				return l + r;
			}
			if (BinaryOperator.Subtract == operation)
			{
				return l - r;
			}
			if (BinaryOperator.Multiply == operation)
			{
				return l * r;
			}
			if (BinaryOperator.Divide == operation)
			{
				// Unlike double, decimal division or modulo by zero throws DivideByZeroException.
				return l / r;
			}
			if (BinaryOperator.Modulo == operation)
			{
				return l % r;
			}
			throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
		}

		private object EvaluateBitwiseAnd(IMetadataSource2 source, object leftValue, object rightValue, ResolvedInfo info)
		{
			// Each operand's own type code, not the result code, is passed along with its value.
			long value = BitwiseAndEvaluator.BitwiseAndLong(leftValue, this.left.GetResultType(source).w, rightValue, this.right.GetResultType(source).w);
			object result;
			// Code 3 yields a boolean that is true for any non-zero result, so 6 AND 3 gives 2 and
			// returns true. Codes 10, 11, 12 and 14 cast the long to short, int, long or sbyte.
			switch (info.w)
			{
			case 3:
				result = value != 0L;
				break;
			case 10:
				result = (short)value;
				break;
			case 11:
				result = (int)value;
				break;
			case 12:
				result = value;
				break;
			case 14:
				result = (sbyte)value;
				break;
			default:
				throw CacheErrorFactory.W(ErrorCode.InvalidExpression, "Unable to evaluate the expression.", new object[0]);
			}
			return result;
		}

		private readonly ColumnSource left;

		private readonly BinaryOperator op;

		private readonly ColumnSource right;

		/// <summary>
		/// This field stays null until the first call to GetResultType.
		/// </summary>
		private ResolvedInfo resultType;
	}
}
