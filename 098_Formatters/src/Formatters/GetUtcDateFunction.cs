/*
 * Provides GETUTCDATE by overriding only GetInfo of SysUtcDateTimeFunction, so it shares that
 * class's no-argument check and its UtcNow output.
 */
namespace Formatters
{
	internal class GetUtcDateFunction : SysUtcDateTimeFunction, IFormatter
	{
		public override string GetInfo()
		{
			string info = "<rsb:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></rsb:info>";
			return info;
		}
	}
}
