/*
 * Implements TO_DAYS. It converts the argument to a date value and returns null if conversion
 * yields null. Otherwise it adds the fixed offset TO_DAYS to the difference taken from the
 * 1582-10-15 reference date. Dates ordered before that reference raise an error.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	class ToDaysFunction : ScalarFunctionBase
	{
		static int TO_DAYS = 578101;

		static DateValue TO_DAYS_YEAR = new DateValue(0x62e, 10, 15, 0, 0, 0);
		public ToDaysFunction()
			: base("TO_DAYS", 11, 1, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			DateValue date = Converter.ConvertToEnumValue(args[0], null);

			object result;
			if (date == null)
			{
				result = null;
			}
			else
			{
				// Dates before the reference date are rejected rather than computed, as the error
				// message below states.
				if (date.b() >= TO_DAYS_YEAR.b())
				{
					result = ((int)date.b(TO_DAYS_YEAR, 0)) + TO_DAYS;
				}
				else
				{
					string category = "Function";
					string fmt = "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.";

					object[] fmtArgs = new object[1];
					fmtArgs[0] = date.ToString();

					throw ErrorFactory2.S(category, fmt, fmtArgs);
				}
			}

			return result;
		}
	}
}
