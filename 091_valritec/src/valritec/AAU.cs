using System;
namespace valritec
{
	/// <summary>
	/// This is an implementation of the TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision) primitive
	/// <para />It provides the implementation for:
	/// <para />&lt;rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'&gt;
	/// &lt;ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;input name='hour' desc='The integer expression specifying the hour.' req='true'/&gt;
	/// &lt;input name='minute' desc='The integer expression specifying the minute.' req='true'/&gt;
	/// &lt;input name='seconds' desc='The integer expression specifying the seconds.' req='true'/&gt;
	/// &lt;input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/&gt;
	/// &lt;input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/&gt;
	/// &lt;output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAU : gh, gU
	{
		/// <summary>
		/// Descriptor text for TIMEFROMPARTS.
		/// </summary>
		public string fz()
		{
			string result = "<rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></rsb:info>";
			return result;
		}

		public override string Ng(string[] args)
		{
			// All five parts are required, including the fraction and its precision.
			if (args.Length != 5)
			{
				throw Fj.o(Any.Ql(this), "You must set five parameters.");
			}
			// Every part is parsed before any range check, so a format error on a later part is
			// reported before a range error on an earlier one.
			int hour;
			try
			{
				hour = int.Parse(args[0]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Hour is not a valid value.");
			}
			int minute;
			try
			{
				minute = int.Parse(args[1]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Minutes is not a valid value.");
			}
			int seconds;
			try
			{
				seconds = int.Parse(args[2]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Seconds is not a valid value.");
			}
			int fractions;
			try
			{
				fractions = int.Parse(args[3]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Fraction is not valid.");
			}
			int precision;
			try
			{
				precision = int.Parse(args[4]);
			}
			catch (Exception)
			{
				throw Fj.o(Any.Ql(this), "Precision parameter is not valid.");
			}
			// Range errors use Amy, while parse errors above use Fj.o.
			if (hour < 0 || hour > 23)
			{
				throw new Amy(Any.Ql(this), "Value of hour does not fall into the valid range.");
			}
			if (minute < 0 || minute > 59)
			{
				throw new Amy(Any.Ql(this), "Value of minute does not fall into the valid range.");
			}
			if (seconds < 0 || seconds > 59)
			{
				throw new Amy(Any.Ql(this), "Value of seconds does not fall into the valid range.");
			}
			// Precision ranges from 0 to 7. The fraction value itself is not range-checked.
			if (precision < 0 || precision > 7)
			{
				throw new Amy(Any.Ql(this), "Value of precision does not fall into the valid range.");
			}
			// The parts are not padded with zeros, so 9, 5, 3 gives "9:5:3".
			string text = hour + ":" + minute + ":" + seconds;
			string fractionText = "" + fractions;
			// The fraction's digits are padded on the right with zeros or cut to the precision.
			// For example, fraction 5 at precision 3 gives "500", and 12345 at precision 2 gives
			// "12".
			if (precision > fractionText.Length)
			{
				int padding = precision - fractionText.Length;
				while (padding-- > 0)
				{
					fractionText += "0";
				}
			}
			else if (precision <= 0)
			{
				// A precision of 0 drops the fraction and its dot.
				fractionText = "";
			}
			else
			{
				fractionText = fractionText.Substring(0, precision);
			}
			if (fractionText.Length > 0)
			{
				text = text + "." + fractionText;
			}
			return text;
		}
	}
}
