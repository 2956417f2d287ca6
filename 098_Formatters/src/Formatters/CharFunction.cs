/*
 * Turns a decimal code from 0 to 255 into a one-character string.
 */
using System;

namespace Formatters
{
	internal class CharFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length != 1)
			{
				throw new ConfigException("CHAR", ErrorFactory.P("You must set one parameter."));
			}
			// A null argument gives the single NUL character rather than null.
			if (args[0] == null)
			{
				return '\0'.ToString();
			}
			// Starting at -1 means that text int.Parse rejects, such as "abc" or an overflowing
			// number, stays out of range and yields null; "300" parses but also yields null.
			int code = -1;
			try
			{
				code = int.Parse(args[0]);
			}
			catch (Exception)
			{
			}
			if (code >= 0 && code <= 255)
			{
				return ((char)code).ToString();
			}
			return null;
		}
	}
}
