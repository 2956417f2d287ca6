/*
 * Implements EOMONTH: it accepts one or two arguments, hands the start date text to DateValue.d,
 * and reads an optional integer offset. It then calls v on that date with the offset plus one,
 * builds a new DateValue on day 1 from its q() and X() values, calls m(-1) on it and returns ud's
 * text for the pattern yyyy-MM-dd. An empty start date, rejected date text and a non-integer
 * offset each raise an error before any of these calls.
 */
using System;

namespace Ldap.Scripts
{
    internal class EoMonthFunction : FunctionBase, IFunction
    {
        public string GetDescription()
        {
            string text = "<rsb:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></rsb:info>";
            return text;
        }

        public override string Evaluate(string[] args)
        {
            bool flag = args.Length < 1;
            string result;
            checked
            {
                if (flag)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "At least one parameter is required.", new object[0]);
                }
                // More than two arguments is rejected; one argument is fine because the offset is
                // optional.
                flag = (args.Length > 2);
                if (flag)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "You must set two parameters.", new object[0]);
                }
                string text = args[0];
                string text2 = "";
                flag = (args.Length > 1);
                if (flag)
                {
                    text2 = args[1];
                }
                int monthsToAdd = 0;
                // Null or empty start_date is refused before DateValue.d is tried.
                flag = (text == null || text.Length <= 0);
                if (flag)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "The value for start_date is not a valid date.", new object[0]);
                }
                DateValue startDate;
                try
                {
                    startDate = DateValue.d(text);
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "The value for start_date is not a valid date.", new object[0]);
                }
                try
                {
                    // An empty second argument leaves the offset at 0, the same as omitting it.
                    flag = !(text2 == null || text2.Length <= 0);
                    if (flag)
                    {
                        monthsToAdd = int.Parse(text2);
                    }
                }
                catch (Exception)
                {
                    throw ErrorFactory.c(Xor.EQ(this), "The value for month_to_add must be an integer.", new object[0]);
                }
                // v receives one more than the offset: no offset passes 1, and month_to_add -1
                // passes 0; under checked, an offset of int.MaxValue throws OverflowException
                // here.
                startDate.v(monthsToAdd + 1);
                // The arguments sit in the year, month, day order used by
                // DateTime2FromPartsFunction, with the day fixed at 1.
                DateValue endDate = new DateValue(startDate.q(), startDate.X(), 1);
                endDate.m(-1);
                // The pattern has no time fields.
                result = endDate.ud("yyyy-MM-dd");
            }
            return result;
        }
    }
}
