/*
 * Implements FORMAT by trying the value as a date first and as a number second: when DateValue.d
 * and ud both succeed their text is returned; otherwise the value is read as an invariant-culture
 * decimal and formatted, and if that also fails the value comes back unchanged.
 */
using System;
using System.Globalization;

namespace Ldap.Scripts
{
	class FormatFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date or numeric format.' req='true'/><output desc='The formatted string.'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			// A null array is rejected here as well as a wrong count.
			bool flag = args != null && args.Length == 2;
			checked
			{
				if (!flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Two parameters are required.", new object[0]);
				}
				string text = args[0];
				string format = args[1];
				string result;
				try
				{
					DateValue date = DateValue.d(text);
					result = date.ud(format);
				}
				catch (Exception)
				{
					decimal num;
					flag = decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out num);
					if (flag)
					{
						// This call runs inside the catch block, so a FormatException from a bad
						// numeric format escapes; the output follows the current culture even
						// though parsing used the invariant one.
						result = num.ToString(format);
					}
					else
					{
						result = text;
					}
					return result;
				}
				return result;
			}
		}
	}
}
