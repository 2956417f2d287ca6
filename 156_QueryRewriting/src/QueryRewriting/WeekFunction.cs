/*
 * Implements WEEK: it returns null for a null or default argument, and otherwise the week number
 * of the converted date.
 */
using EvdeFen.Sql;
using System;
using System.Xml.XPath;

namespace QueryRewriting
{
	class WeekFunction : ScalarFunctionBase
	{
		public WeekFunction() : base("WEEK", 11, 1, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			object result;
			if (IsNullOrDefault(args[0]))
			{
				result = null;
			}
			else
			{
				DateValue date = Converter.ConvertToEnumValue(args[0], new DateValue());
				// CalendarWeekRule.FirstDay with Sunday means week 1 is the week containing
				// January 1, and each later week begins on a Sunday.
				result = System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.cb(), System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
			}
			return result;
		}
	}
}
