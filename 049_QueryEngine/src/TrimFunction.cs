/*
 * Removes characters from the start, end or both ends of a string, chosen by a LEADING, TRAILING
 * or BOTH first argument. With two arguments the second is the text and spaces are removed. With
 * three, the second lists the characters to remove and the third is the text. When StringUtil.yv
 * accepts the text, the result is an empty string.
 */
namespace QueryEngine
{
	internal class TrimFunction : FunctionBase
	{
		public TrimFunction() : base("TRIM", 16, 1, 3)
		{
		}

		public override object Go(EvaluationContextBase b, object[] d)
		{
			L(d);
			string text = null;
			string text2 = " ";
			// When StringUtil.Qn matches none of the three words, an error is raised.
			int num = TrimFunction.Both;
			string a = FunctionBase.ValueCast.ll(d[0], null);
			if (StringUtil.Qn("LEADING", a))
			{
				num = TrimFunction.Leading;
			}
			else if (StringUtil.Qn("TRAILING", a))
			{
				num = TrimFunction.Trailing;
			}
			else
			{
				if (!StringUtil.Qn("BOTH", a))
				{
					throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new object[0]), new object[0]);
				}
				num = TrimFunction.Both;
			}
			if (d.Length == 2)
			{
				text = FunctionBase.ValueCast.ll(d[1], null);
			}
			else if (d.Length == 3)
			{
				text2 = FunctionBase.ValueCast.ll(d[1], null);
				text = FunctionBase.ValueCast.ll(d[2], null);
			}
			object result;
			if (StringUtil.yv(text))
			{
				result = "";
			}
			else if (num == TrimFunction.Leading)
			{
				// A null character list falls back to a single space.
				result = ((text2 == null) ? TrimFunction.TrimLeading(" ", text) : TrimFunction.TrimLeading(text2, text));
			}
			else if (num == TrimFunction.Trailing)
			{
				result = ((text2 == null) ? TrimFunction.TrimTrailing(" ", text) : TrimFunction.TrimTrailing(text2, text));
			}
			else
			{
				result = ((text2 == null) ? TrimFunction.TrimBoth(" ", text) : TrimFunction.TrimBoth(text2, text));
			}
			return result;
		}

		/// <summary>
		/// Each scan moves inward while the edge character appears anywhere in chars, so "xy" on
		/// "xyaxy" gives "a". The trailing scan stops at the leading index, so text made only of
		/// trimmed characters gives an empty string. When nothing was removed, the original
		/// instance is returned.
		/// </summary>
		private static string TrimBoth(string chars, string value)
		{
			char[] array = chars.ToCharArray();
			int num = 0;
			int num2 = value.Length;
			bool flag = true;
			while (num < num2 && flag)
			{
				flag = false;
				for (int i = 0; i < array.Length; i++)
				{
					if (value[num] == array[i])
					{
						flag = true;
						num++;
						break;
					}
				}
			}
			flag = true;
			while (num2 > num && flag)
			{
				flag = false;
				for (int i = 0; i < array.Length; i++)
				{
					if (value[num2 - 1] == array[i])
					{
						flag = true;
						num2--;
						break;
					}
				}
				if (!flag)
				{
					break;
				}
			}
			return ((num > 0 || num2 < value.Length) ? value.Substring(num, num2 - num) : value);
		}

		/// <summary>
		/// Same leading scan as TrimBoth; the end index stays at the full length.
		/// </summary>
		private static string TrimLeading(string chars, string value)
		{
			char[] array = chars.ToCharArray();
			int num = 0;
			int num2 = value.Length;
			bool flag = true;
			while (num < num2 && flag)
			{
				flag = false;
				for (int i = 0; i < array.Length; i++)
				{
					if (value[num] == array[i])
					{
						flag = true;
						num++;
						break;
					}
				}
			}
			return (num > 0) ? value.Substring(num, num2 - num) : value;
		}

		/// <summary>
		/// Mirror of TrimLeading, scanning back from the end while the start index stays at 0.
		/// </summary>
		private static string TrimTrailing(string chars, string value)
		{
			char[] array = chars.ToCharArray();
			int num = 0;
			int num2 = value.Length;
			bool flag = true;
			while (num2 > num && flag)
			{
				flag = false;
				for (int i = 0; i < array.Length; i++)
				{
					if (value[num2 - 1] == array[i])
					{
						flag = true;
						num2--;
						break;
					}
				}
			}
			return (num2 < value.Length) ? value.Substring(num, num2 - num) : value;
		}

		/// <summary>
		/// Mode codes set and compared only in Go; the three values just need to differ.
		/// </summary>
		private static int Leading = 0;

		private static int Trailing = 1;

		private static int Both = 2;
	}
}
