/*
 * Implements YEAR: it returns null for a null or default argument; otherwise it converts the
 * argument to a date value and returns that value's t() result.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	class YearFunction : ScalarFunctionBase
	{
		public YearFunction() : base("YEAR", 11, 1, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			DateValue date;
			if (IsNullOrDefault(args[0]))
			{
				return null;
			}
			else
			{
				date = Converter.ConvertToEnumValue(args[0], new DateValue());
				return date.t();
			}
		}
	}
}
