/*
 * Implements FROM_UNIXTIME. The time argument is read as a long and multiplied by 1000 unless the
 * third argument turns that off, then added as milliseconds to the UTC epoch. The result is
 * rendered with a default date-time pattern or with the caller's format.
 */
using System;

namespace Formatters
{
	internal class FromUnixTimeFunction : IFunction, IFormatter
	{
		public string GetInfo()
		{
			string info = "<rsb:info title='FROM_UNIXTIME(time, format, issecond)' desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.  The default format value is expressed in the current time zone'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='time' desc='The time stamp value from epoch time, milliseconds is accepted.' required='true'/><input name='format' desc='The format of output.'/><input name='issecond' desc='Indicate the time stamp value is milliseconds to epoch time.'/><output desc='Returns a representation of the unix_timestamp argument as a value in 'YYYY-MM-DD HH:MM:SS' or YYYYMMDDHHMMSS format.' xsi:type='string'/></rsb:info>";
			return info;
		}

		public override string Invoke(string[] args)
		{
			if (args.Length < 1)
			{
				throw ErrorFactory.L("FROM_UNIXTIME", "You must set at least one parameter.");
			}
			long seconds = HttpUtil.j(args[0], -1);
			string format = "";
			if (args.Length > 1)
			{
				format = args[1];
			}
			// issecond defaults to true, so a bare count is treated as seconds: 86400 becomes
			// 86,400,000 milliseconds, one day after the epoch.
			bool issecond = true;
			if (args.Length > 2)
			{
				issecond = HttpUtil.C(args[2], true);
			}
			if (issecond)
			{
				seconds *= (long)1000;
			}
			ValueNormalizer dtutc = this.FromUnixMilliseconds(seconds);
			string result;
			// When HttpUtil.To(format) is true the fixed pattern is used; otherwise the caller's
			// format is passed to sT unchanged.
			if (HttpUtil.To(format))
			{
				result = dtutc.sT("yyyy-MM-dd HH:mm:ss");
			}
			else
			{
				result = dtutc.sT(format);
			}
			return result;
		}

		public ValueNormalizer FromUnixMilliseconds(long seeconds)
		{
			try
			{
				// The epoch is built with DateTimeKind.Utc, so the DateTime handed to
				// ValueNormalizer has Kind Utc.
				DateTime tmpdate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				return new ValueNormalizer(tmpdate.AddMilliseconds((double)seeconds));
			}
			catch (Exception e)
			{
				// AddMilliseconds throws ArgumentOutOfRangeException when the result leaves the
				// DateTime range; that and any other exception here is wrapped in
				// ConnectorException.
				throw new ConnectorException(e);
			}
		}
	}
}
