/*
 * Masks a string with one character, keeping an optional number of leading and trailing
 * characters. A null source or mask gives null, while a mask longer than one character or a
 * negative count throws.
 */
namespace DataProvider
{
	internal class MaskFunction : ScalarFunction
	{
		public MaskFunction() : base("MASK", 16, 2, 4) {}

		public override object Evaluate(FormulaContext executionContext, object[] arg)
		{
			ValidateArguments(arg);
			object result;
			if (IsTrueValue(arg[0]) || IsTrueValue(arg[1]))
			{
				result = null;
			}
			else
			{
				string source = Functions.VN(arg[0], null);
				if (StringUtil.vO(source))
				{
					result = null;
				}
				else
				{
					string maskCharString = Functions.VN(arg[1], null);
					if (StringUtil.vO(maskCharString))
					{
						result = null;
					}
					else
					{
						if (maskCharString.Length > 1)
						{
							throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The value for mask_character must be a single character", new object[0]), new object[0]);
						}
						int start = 0;
						if (arg.Length > 2)
						{
							start = Functions.Vi(arg[2], 0);
							if (start < 0)
							{
								throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must provide a positive number for {0} index.", "start"), new object[0]);
							}
						}
						int len = 0;
						if (arg.Length > 3)
						{
							len = Functions.Vi(arg[3], 0);
							if (len < 0)
							{
								throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must provide a positive number for {0} index.", "end"), new object[0]);
							}
						}

						// maskLen counts the masked characters: a length of 10 with start 2 and
						// len 3 gives 5 calls to NM with the mask. If start plus len covers the
						// whole string, the source is returned unchanged.
						int maskLen = source.Length - len - start;
						if (maskLen < 1)
						{
							result = source;
							return result;
						}

						SqlBuilder sb = new SqlBuilder(StringSlicer.g(source, 0, start));
						for (int i = 0; i < maskLen; i++)
						{
							sb.NM(maskCharString);
						}
						// With len 0 this step is skipped, so the masked part runs to the end of
						// the string.
						if (len > 0)
						{
							sb.NM(StringSlicer.j(source, source.Length - len));
						}
						result = sb.ToString();
					}
				}
			}

			return result;
		}
	}
}
