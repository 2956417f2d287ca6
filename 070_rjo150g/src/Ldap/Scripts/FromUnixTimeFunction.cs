/*
 * Implements FROM_UNIXTIME: the timestamp is read through Xor.AA with -1 as its fallback argument,
 * scaled from seconds to milliseconds unless the third argument says otherwise, added to the Unix
 * epoch by ToDateTime, and passed to ud with either a fixed pattern or the caller's pattern.
 */
using System;

namespace Ldap.Scripts
{
	class FromUnixTimeFunction : FunctionBase, IFunction
	{
		public string GetDescription()
		{
			string text = "<rsb:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.scripts.example/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></rsb:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length < 1;
			checked
			{
				if (flag)
				{
					throw ErrorFactory.c("FROM_UNIXTIME", "You must set at least one parameter.", new object[0]);
				}
				long num = Xor.AA(args[0], -1L);
				string text = "";
				flag = (args.Length > 1);
				if (flag)
				{
					text = args[1];
				}
				// Seconds is the default; only a third argument for which Xor.Ak yields false
				// keeps the value as milliseconds.
				bool isSecond = true;
				flag = (args.Length > 2);
				if (flag)
				{
					isSecond = Xor.Ak(args[2], true);
				}
				flag = isSecond;
				if (flag)
				{
					// E.g. 90 becomes 90000, a minute and a half after the epoch; in the checked
					// block, a value too large to multiply throws OverflowException.
					num *= 1000L;
				}
				DateValue date = this.ToDateTime(num);
				// When Xor.Xk(text) is true the yyyy-MM-dd HH:mm:ss pattern is used; otherwise
				// text itself is the pattern.
				flag = Xor.Xk(text);
				string result;
				if (flag)
				{
					result = date.ud("yyyy-MM-dd HH:mm:ss");
				}
				else
				{
					result = date.ud(text);
				}
				return result;
			}
		}
		/// <summary>
		/// Adds the milliseconds to the UTC epoch; a sum outside the DateTime range throws
		/// ArgumentOutOfRangeException, which is wrapped in a FunctionException.
		/// </summary>
		public DateValue ToDateTime(long milliseconds)
		{
			DateValue result;
			try
			{
				DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				result = new DateValue(dateTime.AddMilliseconds((double)milliseconds));
			}
			catch (Exception innerEx)
			{
				throw new FunctionException(innerEx);
			}
			return result;
		}
	}
}
