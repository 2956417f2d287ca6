/*
 * Supplies only the GETDATE help text; GetDescription is the only member overridden, so evaluation
 * comes from ConstantFunctionBase.
 */
namespace Ldap.Scripts
{
	class GetDateFunction : ConstantFunctionBase, IFunction
	{
		public override string GetDescription()
		{
			string text = "<rsb:info title='GETDATE()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to CURRENT_TIMESTAMP and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.scripts.example/formatters/string /><output desc='Returns current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
			return text;
		}
	}
}
