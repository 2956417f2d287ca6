/*
 * Implements TRUNC(value[, digits]). It coerces the value to decimal from a decimal, string,
 * double, float, long, int or short, and throws for any other type. It then truncates toward zero,
 * keeping digits decimal places. A negative digits count zeroes that many places left of the
 * decimal point.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	//TRUNC (expr1 [,expr2])
	class TruncFunction : ScalarFunctionBase
	{
		public TruncFunction() : base("TRUNC", 7, 1, 2)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			if (IsNullOrDefault(args[0]))
			{
				return null;
			}

			int digits = 0;
			if (args.Length > 1)
			{
				digits = Converter.ConvertToInt(args[1], 0);
			}

			decimal value;
			if (args[0] is decimal)
			{
				value = (decimal)args[0];
			}
			else if (args[0] is string)
			{
				// A string that does not parse leaves value at 0, so the zero check below returns
				// 0.
				decimal.TryParse((string)args[0], out value);
			}
			else if (args[0] is double)
			{
				value = new decimal((double)args[0]);
			}
			else if (args[0] is float)
			{
				value = new decimal((float)args[0]);
			}
			else if (args[0] is long)
			{
				value = new decimal((long)args[0]);
			}
			else if (args[0] is int)
			{
				value = new decimal((int)args[0]);
			}
			else
			{
				if (!(args[0] is short))
				{
					throw ErrorFactory2.S("Function", ErrorFactory2.l("Invalid date-part string.", new object[0]), new object[0]);
				}
				value = new decimal((short)args[0]);
			}

			if (value == new decimal(0))
			{
				return value;
			}

			if (digits == 0)
			{
				return decimal.Truncate(value);
			}
			decimal d = decimal.Truncate(value);
			decimal fraction = value - d;
			if (digits > 0)
			{
				int factor = (int)Math.Pow(10.0, (double)digits);
				// Example: 123.4567 with digits 2 gives fraction 0.4567, scaled to 45.67,
				// truncated to 45, then divided back to 0.45, so the result is 123.45. Negative
				// input works the same way: -1.29 with digits 1 gives -1.2.
				fraction = decimal.Truncate((decimal)(fraction * factor)) / ((decimal)factor);
			}
			else if (digits < 0)
			{
				fraction = new decimal(0);
				int factor = (int)Math.Pow(10.0, (double)-digits);
				// Example: 123.9 with digits -1 divides 123 by 10 to get 12.3, truncates to 12,
				// and multiplies by 10 to give 120.
				d = decimal.Truncate((decimal)(d / factor)) * factor;
			}
			return (d + fraction);
		}
	}
}
