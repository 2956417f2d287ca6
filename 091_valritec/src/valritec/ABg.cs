using System;
namespace valritec
{
	/// <summary>
	/// This is the implementation of the following primitives:
	/// <para />SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)
	/// <para />&lt;rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'&gt;
	/// &lt;ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='year' desc='The integer expression specifying the year.' req='true'/&gt;
	/// &lt;input name='month' desc='The integer expression specifying the month.' req='true'/&gt;
	/// &lt;input name='day' desc='The integer expression specifying the day.' req='true'/&gt;
	/// &lt;input name='hour' desc='The integer expression specifying the hour.' req='true'/&gt;
	/// &lt;input name='minute' desc='The integer expression specifying the minute.' req='true'/&gt;
	/// &lt;output desc='The datetime value for the specified date and time.' xs:type='datetime'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class ABg : gh, gU
	{
		/// <summary>
		/// Descriptor text for SMALLDATETIMEFROMPARTS, matching the summary above.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// All five parts are required. Seconds are not an input and are always set to zero
			// below.
			if (args.Length != 5)
			{
				// Any.Ql(this) supplies the function name used in the message.
				throw Fj.o(Any.Ql(this), "You must set five parameters.");
			}
			int year;
			// Each part is parsed on its own, so the error names the first field that is not an
			// integer.
			try
			{
				year = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Year is not a valid value.");
			}
			int month;
			try
			{
				month = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Month is not a valid value.");
			}
			int day;
			try
			{
				day = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Day is not a valid value.");
			}
			int hour;
			try
			{
				hour = int.Parse(args[3]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				// Only the form of the number is checked here. Range checks, if any, are left to
				// AnB.
				minute = int.Parse(args[4]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Minutes is not a valid value.");
			}
			// Seconds are fixed at 0, and the output pattern always shows them. For example, 2020,
			// 1, 2, 3, 4 would give "2020-01-02 03:04:00" if AnB.d applies the usual .NET pattern
			// letters.
			return new AnB(year, month, day, hour, minute, 0).d("yyyy-MM-dd HH:mm:ss");
		}
	}
}
