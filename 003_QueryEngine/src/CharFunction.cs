/*
 * Implements CHAR: an integer code from 0 to 255 becomes a one-character string, so 65 becomes
 * "A". A null argument gives a string holding the single character '\0', and any other code,
 * including -1, gives null.
 */
using QueryEngine;
namespace QueryEngine
{
	internal class CharFunction : FixedArityFunction
	{
		public CharFunction() : base("CHAR", 16, 1, 1)
		{
		}

		public override object Invoke(object[] parameters)
		{
			base.ValidateArguments(parameters);
			bool flag = parameters[0] == null;
			object result;
			if (flag)
			{
				result = string.Concat('\0');
			}
			else
			{
				int code = FixedArityFunction.converter.a(parameters[0], -1);
				bool flag2 = code >= 0 && code <= 255;
				if (flag2)
				{
					result = string.Concat((char)code);
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
}
