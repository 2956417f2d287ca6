/*
 * Implements EOMONTH with one or two arguments. The start date is parsed with ValueNormalizer.s
 * and the optional month offset with int.Parse. The returned date is then derived through the
 * ValueNormalizer calls Y, L, F and O and rendered with a date-only pattern.
 */
using System;

namespace Formatters
{
	internal class EomonthFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "At least one parameter is required.");
			}
			// More than two arguments are rejected, so the accepted range is one or two.
			if (args.Length > 2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "You must set two parameters.");
			}
			string dateString = args[0];
			// A missing second argument leaves toAdd empty, and an empty or null offset keeps add
			// at 0 without any parsing.
			string toAdd = "";
			if (args.Length > 1)
			{
				toAdd = args[1];
			}
			int add = 0;
			// A null or empty start date fails here, before ValueNormalizer.s is called.
			if ((dateString == null) || (dateString.Length <= 0))
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value for start_date is not a valid date.");
			}
			ValueNormalizer date;
			try
			{
				date = ValueNormalizer.s(dateString);
			}
			catch (Exception ex)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value for start_date is not a valid date.");
			}
			try
			{
				if ((toAdd != null) && (toAdd.Length > 0))
				{
					add = int.Parse(toAdd);
				}
			}
			catch (Exception ex2)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "The value for month_to_add must be an integer.");
			}
			// Y receives add + 1, e.g. 1 when no offset is given and 3 for an offset of 2. A new
			// ValueNormalizer is then built from date.L(), date.F() and 1, and O receives -1.
			date.Y(add + 1);
			ValueNormalizer nd = new ValueNormalizer(date.L(), date.F(), 1);
			nd.O(-1);
			// The pattern has no time fields, so the result carries only year, month and day.
			string result = nd.sT("yyyy-MM-dd");
			return result;
		}
	}
}
