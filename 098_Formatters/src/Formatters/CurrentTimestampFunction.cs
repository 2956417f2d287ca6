/*
 * Rejects any argument and returns what a shared NowFormatterAlias yields for an empty value and
 * no arguments.
 */
namespace Formatters
{
	internal class CurrentTimestampFunction : IFunction, IFormatter
	{
		private static NowFormatterAlias nowFormatter = new NowFormatterAlias();

		/// <summary>
		/// Describe is virtual here, so a subclass can supply different metadata while reusing
		/// Evaluate.
		/// </summary>
		public virtual string Describe()
		{
			string result = "<rsb:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length > 0)
			{
				throw ErrorFactory.L(HttpUtil.pL(this), "No parameters are accepted.");
			}
			return nowFormatter.Evaluate("", new string[0]);
		}
	}
}
