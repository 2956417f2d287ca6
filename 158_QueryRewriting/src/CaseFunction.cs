/*
 * CASE is treated as a function over a flat argument array. Index 0 holds the tested value, or
 * null for the searched form. WHEN and THEN values follow in pairs, and a trailing ELSE is present
 * when the array length is even. Invoke returns the THEN value of the first matching pair.
 * BindArguments combines the types of the possible results into one type code through
 * CombineTypes.
 */
using System;
using System.Resources;

namespace QueryRewriting
{
	internal sealed class CaseFunction : ScalarFunctionBase
	{
		public CaseFunction() : this(false)
		{
		}

		public CaseFunction(bool distinct) : base("CASE", -99, 1, 255)
		{
			this.distinct = distinct;
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			if (args.Length > 0)
			{
				// Length 4, [v, w1, t1, e], has an ELSE and last = 2, so only j = 1 is tried.
				// Length 5, [v, w1, t1, w2, t2], has no ELSE and last = 4, so j = 1 and j = 3 are
				// tried.
				bool hasElse = args.Length % 2 == 0;
				int last = hasElse ? (args.Length - 2) : (args.Length - 1);
				if (args[0] == null)
				{
					for (int j = 1; j <= last; j += 2)
					{
						bool matched = false;
						try
						{
							// In the searched form, each WHEN value's string form is passed to
							// StringUtil.nw. Any exception, including one from a null WHEN, counts
							// as no match.
							matched = StringUtil.nw(args[j].ToString(), false);
						}
						catch (Exception)
						{
						}
						if (matched)
						{
							return args[j + 1];
						}
					}
				}
				else
				{
					object value = args[0];
					for (int k = 1; k <= last; k += 2)
					{
						// In the simple form, each WHEN is compared with the tested value through
						// comparer using ComparisonOp.Equal.
						bool matched = CaseFunction.comparer.A(value, args[k], ComparisonOp.Equal);
						if (matched)
						{
							return args[k + 1];
						}
					}
				}
				return hasElse ? args[args.Length - 1] : null;
			}
			return null;
		}

		/// <summary>
		/// The result type combines the non-null literal THEN types and the THEN column types.
		/// </summary>
		public override ExpressionNode BindArguments(ExpressionNode[] args)
		{
			bool hasElse = args.Length % 2 == 0;
			int last = hasElse ? (args.Length - 2) : (args.Length - 1);
			int type = -99;
			int i = 1;
			// Trace for length 4: last = 2, i = 1 reads args[2], then i becomes 2 and reads
			// args[3], which is the ELSE. So the ELSE type is combined as well. Without an ELSE, i
			// steps by 2 only.
			while (i <= last)
			{
				if (args[i + 1].lm() != null)
				{
					if (args[i + 1].lm().r() != LiteralKind.Null)
					{
						type = CaseFunction.CombineTypes(type, args[i + 1].lm().Y());
					}
				}
				else if (args[i + 1].lS() != null)
				{
					type = CaseFunction.CombineTypes(type, args[i + 1].lS().GetColumnSize());
				}
				if (hasElse && i + 2 > last)
				{
					i++;
				}
				else
				{
					i += 2;
				}
			}
			return new FunctionExpression(new ErrorInfo(-1, "", "", "", "", this.GetName(), this.GetName(), type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
		}

		public override bool IsDistinct()
		{
			return this.distinct;
		}

		/// <summary>
		/// Rules for combining two type codes, in order. -99 or an equal code yields next. From 12,
		/// the codes 10, 11, 12 and 14 stay 12, and 7, 8 and 15 give 8. From 10, 11 or 14, the code
		/// 12 gives 12, the codes 10, 11 and 14 give 11, and 7, 8 and 15 give 8. From 7, 8 or 15,
		/// any numeric code listed gives 8. Everything else gives 16. For example, combining 11 and
		/// 8 gives 8.
		/// </summary>
		private static int CombineTypes(int current, int next)
		{
			if (current == -99 || current == next)
			{
				return next;
			}
			if (current == 12)
			{
				switch (next)
				{
				case 10:
				case 11:
				case 12:
				case 14:
					return 12;
				case 7:
				case 8:
				case 15:
					return 8;
				default:
					return 16;
				}
			}
			if (current == 11 || current == 10 || current == 14)
			{
				switch (next)
				{
				case 12:
					return 12;
				case 10:
				case 11:
				case 14:
					return 11;
				case 7:
				case 8:
				case 15:
					return 8;
				default:
					return 16;
				}
			}
			if (current == 8 || current == 15 || current == 7)
			{
				switch (next)
				{
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 14:
				case 15:
					return 8;
				}
			}
			return 16;
		}

		private bool distinct;

		private static QMv comparer = new QMv();
	}
}
