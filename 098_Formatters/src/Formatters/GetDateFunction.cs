/*
 * Provides GETDATE as a CurrentTimestampFunction that changes only the description returned by
 * Describe, so evaluation is inherited unchanged.
 */
namespace Formatters
{
	internal class GetDateFunction : CurrentTimestampFunction, IFormatter
	{
		public override string Describe()
		{
			string info = "<rsb:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
			return info;
		}
	}
}
