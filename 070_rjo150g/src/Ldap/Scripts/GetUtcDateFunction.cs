/*
 * Reuses SysUtcDateTimeFunction's Evaluate, so GETUTCDATE accepts no arguments and returns
 * DateTime.UtcNow text; only the help markup is replaced, through the virtual GetDescription.
 */
namespace Ldap.Scripts
{
	class GetUtcDateFunction : SysUtcDateTimeFunction, IFunction
	{
		public override string GetDescription()
		{
			string text = "<rsb:info title='GETUTCDATE()' desc='Returns the current time stamp of the database system formatted as a UTC datetime value. This value is equal to SYSUTCDATETIME.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><output desc='The current time stamp of the database system formatted as a UTC datetime value.' xs:type='datetime'/></rsb:info>";
			return text;
		}
	}
}
