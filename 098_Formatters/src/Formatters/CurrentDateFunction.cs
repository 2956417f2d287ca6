/*
 * Passes an optional format string, or "G" when none is given, to the sT call on
 * ValueNormalizer.m().
 */
namespace Formatters
{
	internal class CurrentDateFunction : IFunction, IFormatter
	{
		public string Describe()
		{
			string result = "<rsb:info title='CURRENT_DATE([outputformat])' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='outputformat' desc='The optional format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></rsb:info>";
			return result;
		}

		public override string Evaluate(string[] args)
		{
			// Zero or one argument is accepted; a second argument raises the error.
			if (args.Length > 1)
			{
				throw ErrorFactory.L("current_date", "You must set one parameter.");
			}
			// With no arguments "G" is used, so CURRENT_DATE() and CURRENT_DATE('G') are handled
			// the same way.
			return ValueNormalizer.m().sT((args != null && args.Length > 0) ? args[0] : "G");
		}
	}
}
