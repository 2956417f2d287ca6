/*
 * Implements DATETIMEFROMPARTS: exactly seven arguments are parsed as integers one at a time, each
 * with its own error message, and then passed together to the seven-argument DateValue
 * constructor. The returned string is whatever ud yields for the pattern yyyy-MM-dd HH:mm:ss.fff.
 */
using System;

namespace Ldap.Scripts
{
	class DateTimeFromPartsFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified date parts.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			// Any count other than seven is rejected before any argument is parsed.
			bool flag = args.Length != 7;
			checked
			{
				if (flag)
				{
					throw ErrorFactory.c(Xor.EQ(this), "You must set seven parameters.", new object[0]);
				}
				int year;
				try
				{
					// int.Parse throws on null, empty, non-integer or out-of-range text; the catch
					// replaces that with a message naming the field.
					year = int.Parse(args[0]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Year is not a valid value.", new object[0]);
				}
				int month;
				try
				{
					month = int.Parse(args[1]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Month is not a valid value.", new object[0]);
				}
				int day;
				try
				{
					day = int.Parse(args[2]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Day is not a valid value.", new object[0]);
				}
				int hour;
				try
				{
					hour = int.Parse(args[3]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Hour is not a valid value.", new object[0]);
				}
				int minute;
				try
				{
					minute = int.Parse(args[4]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Minutes is not a valid value.", new object[0]);
				}
				int second;
				try
				{
					second = int.Parse(args[5]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Seconds is not a valid value.", new object[0]);
				}
				int milliSecond;
				try
				{
					milliSecond = int.Parse(args[6]);
				}
				catch (Exception)
				{
					throw ErrorFactory.c(Xor.EQ(this), "Milliseconds are not a valid value.", new object[0]);
				}
				// All seven parsed values go to DateValue in the same order as the arguments, with
				// no range checks in this method.
				string result = new DateValue(year, month, day, hour, minute, second, milliSecond).ud("yyyy-MM-dd HH:mm:ss.fff");
				return result;
			}
		}
	}
}
