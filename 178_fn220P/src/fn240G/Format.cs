/*
 * Implements FORMAT. The value is first treated as a date and formatted with MDateTime.ToString.
 * If parsing or date formatting throws, the value is parsed as a decimal with any number style and
 * the invariant culture, then formatted with the same pattern. If that parse also fails, the value
 * is returned as is.
 */
using System;
using System.Globalization;
using System.Linq;

namespace fn240G
{
	internal class Format : FunctionBase, IDynamic {
		public string Info() {
			string str = "<rsb:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date format.' req='true'/><output desc='The formatted string.'/></rsb:info>";
			return str;
		}
		public override string Execute(string[] parameters) {
			// A null array is rejected along with a wrong argument count.
			if (parameters == null || parameters.Length != 2) {
				throw FnTextAlert.CreateError(Utils.GetFunctionName(this), "Two parameters are required.");
			}

			String value = parameters[0];
			String format = parameters[1];

			string ret;
			try {
				MDateTime date = MDateTime.Parse(value);
				ret = date.ToString(format);
			}
            catch (Exception)
            {
                decimal number;
				if (Decimal.TryParse(value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out number)) {
					ret = number.ToString(format);
				} else {
					ret = value;
				}
			}
			return ret;
		}
	}
}
